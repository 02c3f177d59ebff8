#!/usr/bin/env python3
"""Stand-in for the download server file.majorsoft.example, on 127.0.0.1: for any requested path it serves
the file of that name from FOLDER, with its length, or 404. The updater reaches it as its HTTP proxy
(http_proxy=http://127.0.0.1:PORT), so the request line holds the whole URL.
Usage: fileserver.py FOLDER PORT"""
import os
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        path = os.path.join(sys.argv[1], os.path.basename(urlsplit(self.path).path))
        if not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as f:
            data = f.read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(('127.0.0.1', int(sys.argv[2])), Handler).serve_forever()
