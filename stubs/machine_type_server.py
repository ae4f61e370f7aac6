#!/usr/bin/env python3
"""Stand-in for the machine type web service that MachineInfo.GetMachineInfo asks.

Answers GET /SoftwareGuard1/WebPort/Servlet/Servlet_GetType.aspx?sn=SERIAL with the type recorded
for that serial in machine_types.txt beside it (one "SERIAL TYPE" line each), encoded GB2312, and
404 for a serial it doesn't know. Usage: machine_type_server.py PORT; it listens on 127.0.0.1.
"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import parse_qs, urlsplit

PATH = "/SoftwareGuard1/WebPort/Servlet/Servlet_GetType.aspx"
DATA = os.path.join(os.path.dirname(os.path.abspath(__file__)), "machine_types.txt")


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        serial = parse_qs(url.query).get("sn", [""])[0]
        with open(DATA, encoding="utf-8") as data:
            types = dict(line.split(None, 1) for line in data if line.strip())
        if url.path != PATH or serial not in types:
            self.send_error(404)
            return
        body = types[serial].strip().encode("gb2312")
        self.send_response(200)
        self.send_header("Content-Type", "text/plain; charset=gb2312")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, format, *args):
        pass


HTTPServer(("127.0.0.1", int(sys.argv[1])), Handler).serve_forever()
