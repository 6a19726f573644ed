#!/usr/bin/env python3
"""Stand-in for the Facebook Graph API (python3 standard library only): app tokens by the
client-credentials grant, and FQL multi-queries run over the pages, profiles and places of its data file."""
import argparse, json, os, re, secrets
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

COMPARE = re.compile(r"(\w+)\s*(>=|<=|=|<|>)\s*'?(-?\d+)'?")
IN_QUERY = re.compile(r"(\w+)\s+in\s*\(\s*select\s+(\w+)\s+from\s+#(\w+)\s*\)", re.I)
SELECT = re.compile(r"^\s*select\s+(.*?)\s+from\s+(\w+)(?:\s+where\s+(.*?))?(?:\s+limit\s+(\d+))?\s*$", re.I | re.S)
OPS = {">=": lambda a, b: a >= b, "<=": lambda a, b: a <= b, "=": lambda a, b: a == b,
       "<": lambda a, b: a < b, ">": lambda a, b: a > b}


class FqlError(Exception):
    pass


def tables(data):
    stream = [dict(post, source_id=page["page_id"]) for page in data["pages"] for post in page["posts"]]
    stream.sort(key=lambda post: post["updated_time"], reverse=True)
    return {"stream": stream, "profile": data["profiles"], "place": data["places"]}


def run_query(text, data, results):
    match = SELECT.match(text)
    if not match:
        raise FqlError("Parser error: unexpected query " + text.strip()[:40])
    columns, table, where, limit = match.groups()
    rows = tables(data).get(table.lower())
    if rows is None:
        raise FqlError("Unknown table " + table)
    where = where or ""
    for key, column, name in IN_QUERY.findall(where):
        if name not in results:
            raise FqlError("Unknown query #" + name)
        values = {row.get(column) for row in results[name]} - {None}
        rows = [row for row in rows if row.get(key) in values]
    for column, op, value in COMPARE.findall(IN_QUERY.sub("", where)):
        rows = [row for row in rows if row.get(column) is not None and OPS[op](float(row[column]), float(value))]
    if limit:
        rows = rows[:int(limit)]
    names = [c.strip() for c in columns.split(",")]
    return [{c: row.get(c) for c in names} for row in rows]


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body):
        payload = json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", "application/json")
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def error(self, message, code=190):
        self.answer(400, {"error": {"message": message, "type": "OAuthException", "code": code}})

    def do_GET(self):
        url = urlparse(self.path)
        args = {k: v[0] for k, v in parse_qs(url.query).items()}
        data, app = self.server.data, self.server.data["app"]
        if url.path == "/oauth/access_token":
            if args.get("grant_type") != "client_credentials":
                return self.error("Unsupported grant_type", 100)
            if args.get("client_id") != app["id"] or args.get("client_secret") != app["secret"]:
                return self.error("Error validating client secret.", 1)
            token = app["id"] + "|" + secrets.token_urlsafe(16)
            self.server.tokens.add(token)
            return self.answer(200, {"access_token": token, "token_type": "bearer"})
        if url.path == "/fql":
            if args.get("access_token") not in self.server.tokens:
                return self.error("Invalid OAuth access token.")
            try:
                queries = json.loads(args.get("q", ""))
                results = {}
                for name, text in queries.items():
                    results[name] = run_query(text, data, results)
            except (ValueError, AttributeError, FqlError) as e:
                return self.error(str(e), 601)
            return self.answer(200, {"fql_result_set": [{"name": n, "data": rows} for n, rows in results.items()]})
        self.error("Unknown path " + url.path, 803)

    def log_message(self, *args):
        pass


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8711)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"))
    options = parser.parse_args()
    server = ThreadingHTTPServer(("127.0.0.1", options.port), Handler)
    with open(options.data, encoding="utf-8") as f:
        server.data = json.load(f)
    server.tokens = set()
    server.serve_forever()
