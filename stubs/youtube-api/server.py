#!/usr/bin/env python3
"""Stand-in for the YouTube Data API v3 (python3 standard library only): channels by id, an uploads
playlist's items paged by maxResults/pageToken, and videos by id (private ones left out), answered
from its data file."""
import argparse, json, os
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse


class ApiError(Exception):
    def __init__(self, status, reason, message):
        super().__init__(message)
        self.status, self.reason = status, reason


def pick(resource, parts):
    """Keeps id plus the requested parts of a resource, as the API does."""
    return {k: v for k, v in resource.items() if k == "id" or k in parts}


def channels(query, data):
    ids = set(query.get("id", "").split(","))
    return [pick({"id": c["id"], "contentDetails": {"relatedPlaylists": {"uploads": c["uploads"]},
                                                    "googlePlusUserId": c["googlePlusUserId"]}}, query["parts"])
            for c in data["channels"] if c["id"] in ids]


def uploads(playlist_id, data):
    channel = next((c for c in data["channels"] if c["uploads"] == playlist_id), None)
    if channel is None:
        raise ApiError(404, "playlistNotFound", "The playlist identified with the request's playlistId parameter cannot be found.")
    videos = sorted((v for v in data["videos"] if v["channelId"] == channel["id"]), key=lambda v: v["publishedAt"], reverse=True)
    return channel, videos


def playlist_items(query, data):
    channel, videos = uploads(query.get("playlistId", ""), data)
    size = int(query.get("maxResults") or 5)
    token = query.get("pageToken") or "p0"
    if not token.startswith("p") or not token[1:].isdigit() or not 0 <= size <= 50:
        raise ApiError(400, "invalidParameter", "Invalid pageToken or maxResults.")
    start = int(token[1:])
    items = [pick({"id": "PLI_" + v["id"], "snippet": {
        "publishedAt": v["publishedAt"], "channelId": channel["id"], "channelTitle": channel["title"],
        "title": v["title"], "description": v["description"], "playlistId": channel["uploads"], "position": start + i,
        "resourceId": {"kind": "youtube#video", "videoId": v["id"]}},
        "contentDetails": {"videoId": v["id"], "videoPublishedAt": v["publishedAt"]}}, query["parts"])
        for i, v in enumerate(videos[start:start + size])]
    more = start + size < len(videos)
    return items, {"nextPageToken": "p%d" % (start + size)} if more else {}


def videos(query, data):
    ids = query.get("id", "").split(",")
    found = {v["id"]: v for v in data["videos"]}
    channels_by_id = {c["id"]: c for c in data["channels"]}
    items = []
    # A private or deleted upload stays in its playlist, but videos.list no longer returns it.
    for video in (found[i] for i in ids if i in found and found[i].get("privacyStatus") != "private"):
        snippet = {k: video[k] for k in ("publishedAt", "channelId", "title", "description", "tags") if k in video}
        snippet["channelTitle"] = channels_by_id[video["channelId"]]["title"]
        items.append(pick({"id": video["id"], "snippet": snippet, "contentDetails": {"duration": video["duration"]},
                           "statistics": {k: str(n) for k, n in video["statistics"].items()}}, query["parts"]))
    return items


RESOURCES = {"channels": channels, "playlistItems": playlist_items, "videos": videos}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        payload = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json; charset=UTF-8")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def do_GET(self):
        url = urlparse(self.path)
        query = {k: v[-1] for k, v in parse_qs(url.query).items()}
        name = url.path[len("/youtube/v3/"):]
        try:
            if not url.path.startswith("/youtube/v3/") or name not in RESOURCES:
                raise ApiError(404, "notFound", "Not Found")
            if query.get("key") != self.server.data["apiKey"]:
                raise ApiError(400, "keyInvalid", "API key not valid. Please pass a valid API key.")
            if not query.get("part"):
                raise ApiError(400, "required", "Required parameter: part")
            query["parts"] = {p.strip() for p in query["part"].split(",")}
            result = RESOURCES[name](query, self.server.data)
            items, extra = result if isinstance(result, tuple) else (result, {})
            body = {"kind": "youtube#%sListResponse" % name[:-1], "items": items,
                    "pageInfo": {"resultsPerPage": len(items)}}
            body.update(extra)
            self.answer(200, body)
        except ApiError as e:
            self.answer(e.status, {"error": {"code": e.status, "message": str(e),
                                             "errors": [{"message": str(e), "domain": "youtube", "reason": e.reason}]}})

    def log_message(self, *args):
        pass


def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, required=True)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"))
    args = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    with open(args.data, encoding="utf-8") as f:
        server.data = json.load(f)
    server.serve_forever()


if __name__ == "__main__":
    main()
