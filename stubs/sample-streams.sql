-- Sample data for the start command: one account, application and client, and one stream of each
-- kind, pointing at the data of the stand-in servers in stubs/. Loaded again on every start; rows
-- that exist are kept.
INSERT IGNORE INTO Account (AccountId, Name, Created) VALUES ('sample-account', 'Sample account', '2026-01-01');
INSERT IGNORE INTO Application (ApplicationId, Name, Description, Created, AccountId) VALUES ('sample-application', 'Sample application', 'Feeds of the stand-in servers', '2026-01-01', 'sample-account');
INSERT IGNORE INTO ApplicationClient (ApplicationClientId, ApplicationId, AppClientId, AppClientSecret) VALUES ('sample-application-client', 'sample-application', 'sample-client', 'sample-secret');
INSERT IGNORE INTO FacebookPageStream (FacebookPageStreamId, ApplicationId, PageStreamId, PageId, Name, SyncDate, SyncDateStart, FetchIntervalInDays, Notification, NotificationEmail, IsActive)
  VALUES ('sample-facebook-page', 'sample-application', 'sample-facebook-page', '104372981265537', 'Cafe Lumen Prague', '2026-01-01', '2026-01-01', 400, 1, 'feed-notify@example.com', 1);
INSERT IGNORE INTO InstagramStream (InstagramStreamId, ApplicationId, Name, SyncDate, UserName, Password, TagName, StreamType, Notification, NotificationEmail, IsActive)
  VALUES ('sample-instagram-user', 'sample-application', 'Nordic bakery', '2026-01-01', 'nordicbakery', 'rye-bread-26', NULL, 0, 1, 'feed-notify@example.com', 1),
         ('sample-instagram-tag', 'sample-application', '#copenhagen', '2026-01-01', NULL, NULL, 'copenhagen', 1, 1, 'feed-notify@example.com', 1);
INSERT IGNORE INTO YoutubeStream (YoutubeStreamId, ApplicationId, Name, ChannelId, Notification, NotificationEmail, SyncDate, IsActive)
  VALUES ('sample-youtube-channel', 'sample-application', 'FenteVia Sample', 'UCfenteviaSample0000001', 1, 'feed-notify@example.com', '2026-01-01', 1);
