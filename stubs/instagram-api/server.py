"""Stand-in for the Instagram API, OAuth and login web pages, answering from data.json."""
import argparse, datetime, http.cookies, http.server, json, os, secrets, urllib.parse

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, required=True)
parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data.json"))
args = parser.parse_args()
with open(args.data, encoding="utf-8") as f:
    DATA = json.load(f)
CLIENTS = {c["client_id"]: c for c in DATA["clients"]}
USERS = {u["id"]: u for u in DATA["users"]}
sessions, codes, tokens = {}, {}, {}  # sessionid -> user id, code -> (user id, client id), token -> user id


def unix(iso):
    return int(datetime.datetime.fromisoformat(iso.replace("Z", "+00:00")).timestamp())


def public_user(u):
    return {k: u[k] for k in ("id", "username", "full_name", "profile_picture", "bio", "website")}


def media_json(m):
    created = str(unix(m["created"]))
    size = lambda w: {"url": "http://127.0.0.1/media/%s_%d.jpg" % (m["id"], w), "width": w, "height": w}
    return {"id": m["id"], "type": m["type"], "link": "http://127.0.0.1/p/%s/" % m["id"], "user": public_user(USERS[m["user"]]),
            "caption": {"created_time": created, "text": m["caption"]}, "tags": m["tags"], "location": m["location"],
            "likes": {"count": m["likes"]}, "comments": {"count": m["comments"]}, "created_time": created,
            "images": {"thumbnail": size(150), "low_resolution": size(306), "standard_resolution": size(612)}}


def page(items, q, min_key, max_key, count):
    """Newest first; max id gives what is older than that item, min id what is newer."""
    items = sorted(items, key=lambda m: unix(m["created"]), reverse=True)
    ids = [m["id"] for m in items]
    start = ids.index(q[max_key]) + 1 if q.get(max_key) in ids else 0
    items = items[start:ids.index(q[min_key]) if q.get(min_key) in ids else len(ids)]
    shown = items[:count]
    pagination = {"next_max_id": shown[-1]["id"]} if len(items) > count else {}
    return {"meta": {"code": 200}, "pagination": pagination, "data": [media_json(m) for m in shown]}


class Handler(http.server.BaseHTTPRequestHandler):
    def log_message(self, *a):
        pass

    def reply(self, status, body=b"", ctype="application/json", headers=()):
        self.send_response(status)
        for k, v in headers:
            self.send_header(k, v)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def error(self, status, kind, message):
        self.reply(status, json.dumps({"meta": {"code": status, "error_type": kind, "error_message": message}}).encode())

    def parse(self):
        url = urllib.parse.urlsplit(self.path)
        self.route = url.path.rstrip("/")
        self.q = dict(urllib.parse.parse_qsl(url.query))
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode()
        self.form = dict(urllib.parse.parse_qsl(body))
        self.cookies = {k: v.value for k, v in http.cookies.SimpleCookie(self.headers.get("Cookie", "")).items()}

    def form_page(self, title, action, fields):
        csrf = self.cookies.get("csrftoken") or secrets.token_hex(16)
        html = '<html><body><h1>%s</h1><form method="POST" action="%s">\n<input type="hidden" name="csrfmiddlewaretoken" value="%s"/>\n%s\n</form></body></html>' % (
            title, action, csrf, fields)
        self.reply(200, html.encode(), "text/html; charset=utf-8", [("Set-Cookie", "csrftoken=%s; Path=/" % csrf)])

    def csrf_ok(self):
        return self.cookies.get("csrftoken") and self.form.get("csrfmiddlewaretoken") == self.cookies["csrftoken"]

    def do_GET(self):
        self.parse()
        parts = self.route.split("/")
        if self.route == "/oauth/authorize":
            if self.q.get("client_id") not in CLIENTS:
                return self.error(400, "OAuthException", "Invalid client_id")
            if self.cookies.get("sessionid") in sessions:
                return self.form_page("Authorize", self.path, '<input type="submit" name="allow" value="Authorize"/>')
            login = "/accounts/login/?next=" + urllib.parse.quote(self.path, safe="")
            return self.form_page("Log in", login, '<input name="username"/><input type="password" name="password"/>')
        if self.route == "/v1/users/self/media/recent":
            user = tokens.get(self.q.get("access_token"))
            if user is None:
                return self.error(400, "OAuthAccessTokenException", "The access_token provided is invalid.")
            lo, hi = int(self.q.get("min_timestamp", 0)), int(self.q.get("max_timestamp", 2 ** 40))
            items = [m for m in DATA["media"] if m["user"] == user and lo <= unix(m["created"]) <= hi]
            return self.reply(200, json.dumps(page(items, self.q, "min_id", "max_id", int(self.q.get("count", DATA["page_size"])))).encode())
        if len(parts) == 6 and parts[1:3] == ["v1", "tags"] and parts[4:] == ["media", "recent"]:
            if self.q.get("client_id") not in CLIENTS and self.q.get("access_token") not in tokens:
                return self.error(400, "OAuthParameterException", "Missing client_id or access_token URL parameter.")
            tag = urllib.parse.unquote(parts[3]).lower()
            items = [m for m in DATA["media"] if tag in m["tags"]]
            return self.reply(200, json.dumps(page(items, self.q, "min_tag_id", "max_tag_id", DATA["page_size"])).encode())
        self.error(404, "NotFound", "No such endpoint")

    def do_POST(self):
        self.parse()
        if self.route == "/accounts/login":
            user = next((u for u in USERS.values() if u["username"] == self.form.get("username")), None)
            if not self.csrf_ok():
                return self.reply(403, b"CSRF verification failed", "text/plain")
            if user is None or user["password"] != self.form.get("password"):
                return self.form_page("Log in: please check your username and password", self.path, '<input name="username"/>')
            sid = secrets.token_hex(16)
            sessions[sid] = user["id"]
            return self.reply(302, headers=[("Location", self.q.get("next", "/")), ("Set-Cookie", "sessionid=%s; Path=/" % sid)])
        if self.route == "/oauth/authorize":
            client = CLIENTS.get(self.q.get("client_id"))
            if client is None or client["redirect_uri"] != self.q.get("redirect_uri"):
                return self.error(400, "OAuthException", "Invalid client_id or redirect_uri")
            user = sessions.get(self.cookies.get("sessionid"))
            if user is None or not self.csrf_ok():
                return self.reply(302, headers=[("Location", "/accounts/login/?next=" + urllib.parse.quote(self.path, safe=""))])
            if self.form.get("allow") != "Authorize":
                return self.reply(302, headers=[("Location", client["redirect_uri"] + "?error=access_denied")])
            code = secrets.token_hex(16)
            codes[code] = (user, client["client_id"])
            return self.reply(302, headers=[("Location", client["redirect_uri"] + "?code=" + code)])
        if self.route == "/oauth/access_token":
            client = CLIENTS.get(self.form.get("client_id"))
            if client is None or client["client_secret"] != self.form.get("client_secret"):
                return self.error(400, "OAuthException", "Invalid client_id or client_secret")
            user, client_id = codes.pop(self.form.get("code"), (None, None))
            if client_id != client["client_id"] or self.form.get("redirect_uri") != client["redirect_uri"]:
                return self.error(400, "OAuthException", "Invalid authorization code")
            token = "%s.%s" % (user, secrets.token_hex(16))
            tokens[token] = user
            return self.reply(200, json.dumps({"access_token": token, "user": public_user(USERS[user])}).encode())
        self.error(404, "NotFound", "No such endpoint")


http.server.ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()
