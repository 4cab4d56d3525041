#!/usr/bin/env python3
"""Stand-in for the label's back office, which renews licences: it answers every request with
a refusal ("0", never the "1" that would let a licence key be downloaded), so no key is ever
issued here. Each request's path and form data go to standard error, and to LOG_FILE when one
is given.

Usage: server.py [PORT [LOG_FILE]]   (PORT defaults to 8765; it listens on 127.0.0.1 only)
"""
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer

LOG_FILE = sys.argv[2] if len(sys.argv) > 2 else None


class Refusal(BaseHTTPRequestHandler):
    def refuse(self):
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0)).decode("utf-8", "replace")
        line = f"{self.command} {self.path} {body}\n"
        sys.stderr.write(line)
        if LOG_FILE:
            with open(LOG_FILE, "a", encoding="utf-8") as log:
                log.write(line)
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", "1")
        self.end_headers()
        self.wfile.write(b"0")

    do_GET = do_POST = refuse

    def log_message(self, format, *args):
        pass


if __name__ == "__main__":
    HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8765), Refusal).serve_forever()
