#!/usr/bin/env python3
"""Stand-in SMTP server for the feed service's notification mails: writes every mail it
receives to a folder as a .eml file (python3 standard library only)."""
import argparse, os, socketserver, time


class Handler(socketserver.StreamRequestHandler):
    def reply(self, line):
        self.wfile.write((line + "\r\n").encode())

    def handle(self):
        self.reply("220 localhost stand-in SMTP")
        sender, recipients = None, []
        while True:
            line = self.rfile.readline().decode(errors="replace").rstrip("\r\n")
            if not line:
                return
            command = line[:4].upper()
            if command in ("HELO", "EHLO"):
                self.reply("250 localhost")
            elif command == "MAIL":
                sender, recipients = line.split(":", 1)[1].strip(), []
                self.reply("250 OK")
            elif command == "RCPT":
                recipients.append(line.split(":", 1)[1].strip())
                self.reply("250 OK")
            elif command == "DATA":
                self.reply("354 End data with <CR><LF>.<CR><LF>")
                data = []
                while True:
                    chunk = self.rfile.readline()
                    if chunk in (b".\r\n", b".\n", b""):
                        break
                    data.append(chunk[1:] if chunk.startswith(b"..") else chunk)
                name = os.path.join(self.server.folder, "%d-%d.eml" % (time.time_ns(), os.getpid()))
                with open(name, "wb") as mail:
                    mail.write(("X-Envelope-From: %s\r\nX-Envelope-To: %s\r\n" % (sender, ", ".join(recipients))).encode())
                    mail.writelines(data)
                self.reply("250 OK queued")
            elif command == "QUIT":
                self.reply("221 Bye")
                return
            elif command in ("RSET", "NOOP"):
                self.reply("250 OK")
            else:
                self.reply("502 Command not implemented")


if __name__ == "__main__":
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8725)
    parser.add_argument("--dir", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "..", "..", ".run", "mail"))
    arguments = parser.parse_args()
    os.makedirs(arguments.dir, exist_ok=True)
    socketserver.ThreadingTCPServer.allow_reuse_address = True
    with socketserver.ThreadingTCPServer(("127.0.0.1", arguments.port), Handler) as server:
        server.folder = arguments.dir
        server.serve_forever()
