#!/usr/bin/env bash
# Starts the feed service with its stand-ins: MariaDB, the SMTP, Graph API, Instagram and YouTube
# stand-in servers, loads the sample streams once the service has created its tables, then runs the
# service in the foreground (Ctrl+C stops it and the stand-ins).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
bash "$root/stubs/mariadb/start.sh"
mkdir -p "$root/.run"
trap 'kill $(jobs -p) 2>/dev/null || true' EXIT
python3 "$root/stubs/smtp/server.py" --port 8725 --dir "$root/.run/mail" &
python3 "$root/stubs/graph-api/server.py" --port 8711 &
python3 "$root/stubs/instagram-api/server.py" --port 8712 &
python3 "$root/stubs/youtube-api/server.py" --port 8713 &
export FACEBOOK_GRAPH_URL=http://127.0.0.1:8711/
database="mariadb -h 127.0.0.1 -P 3406 -u likeableweb -plikeableweb likeablewebfeeddatabase"
(until $database -e "SELECT 1 FROM YoutubeStream LIMIT 0" 2>/dev/null; do sleep 2; done
 $database < "$root/stubs/sample-streams.sql") &
dotnet run --project "$root/src/Fentevia.LikeableWeb.FeedService"
