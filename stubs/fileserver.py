#!/usr/bin/env python3
"""Stand-in for the HTTPS download server file.majorsoft.example, on 127.0.0.1: for any requested path it
serves the file of that name from FOLDER, with its length, or 404. The updater reaches it as its HTTP proxy
(http_proxy=http://127.0.0.1:PORT) and asks it to CONNECT; the tunnel then speaks TLS with CERT and KEY, a
certificate for file.majorsoft.example that the caller has made trusted. Nothing is served outside TLS.
Usage: fileserver.py FOLDER PORT CERT KEY"""
import os
import ssl
import sys
from http.server import BaseHTTPRequestHandler, HTTPServer
from urllib.parse import urlsplit


context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[3], sys.argv[4])


class Handler(BaseHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.connection = context.wrap_socket(self.connection, server_side=True)
        self.rfile = self.connection.makefile('rb')
        self.wfile = self.connection.makefile('wb')
        self.handle_one_request()

    def do_GET(self):
        path = os.path.join(sys.argv[1], os.path.basename(urlsplit(self.path).path))
        if not isinstance(self.connection, ssl.SSLSocket) or not os.path.isfile(path):
            self.send_error(404)
            return
        with open(path, 'rb') as f:
            data = f.read()
        self.send_response(200)
        self.send_header('Content-Length', str(len(data)))
        self.end_headers()
        self.wfile.write(data)


HTTPServer(('127.0.0.1', int(sys.argv[2])), Handler).serve_forever()
