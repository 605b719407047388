#!/usr/bin/env python3
"""SMS gateway stand-in: the three SMS gateways the service calls (opsms.co.in, login.yourbulksms.net,
weberleads.in) can't be reached from here. The service's outgoing HTTP is pointed at this server as its proxy
(defaultProxy in App.config); it takes each gateway request, writes the message as one JSON line
{"gateway", "number", "text"} to the outbox file, and answers with a line that names what it recorded.

Usage: sms_gateway.py PORT OUTBOX
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qsl, urlsplit


class Gateway(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        query = dict(parse_qsl(url.query, keep_blank_values=True))
        number = query.get("contacts") or query.get("mobiles") or query.get("number") or ""
        text = query.get("msg") or query.get("message") or ""
        with open(sys.argv[2], "a", encoding="utf-8") as outbox:
            outbox.write(json.dumps({"gateway": url.hostname, "number": number, "text": text}, ensure_ascii=False) + "\n")
        body = ("recorded SMS to %s via %s\n" % (number, url.hostname)).encode()
        self.send_response(200)
        self.send_header("Content-Type", "text/plain")
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), Gateway).serve_forever()
