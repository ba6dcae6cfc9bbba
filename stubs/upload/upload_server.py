#!/usr/bin/env python3
"""Stand-in for the upload server that File > Send This / Open and Send post to.

Listens on 127.0.0.1 at the given port and takes the URL-encoded form field jsonQuery as the
program sends it: {"userName":NAME,"password":PASSWORD,"companyName":COMPANY,"jsonData":{...}}, with
the name, password and company not quoted. It answers with a number:
0 stored, -1 unknown company, -2 wrong user or password, -3 jsonData does not parse,
-4 a time in jsonData does not parse, -5 the data could not be stored.

    python3 upload_server.py PORT ACCOUNTS_FILE STORE_FOLDER

ACCOUNTS_FILE is JSON: [{"company": "...", "user": "...", "password": "..."}, ...].
"""
import datetime
import http.server
import json
import os
import re
import sys
import urllib.parse

QUERY = re.compile(r'^\{"userName":(.*?),"password":(.*?),"companyName":(.*?),"jsonData":(.*)\}\s*$', re.S)


def answer(body, accounts, store):
    match = QUERY.match(urllib.parse.parse_qs(body).get("jsonQuery", [""])[0])
    if not match:
        return -3
    user, password, company, data = match.groups()
    known = [a for a in accounts if a["company"] == company]
    if not known:
        return -1
    if not any(a["user"] == user and a["password"] == password for a in known):
        return -2
    try:
        parsed = json.loads(data)
    except ValueError:
        return -3
    try:
        for item in parsed.get("spectrum", []) + parsed.get("flashdata", []):
            datetime.datetime.strptime(item["time"], "%d/%m/%Y %H:%M:%S")
    except (KeyError, TypeError, ValueError):
        return -4
    try:
        stamp = datetime.datetime.now().strftime("%Y%m%d-%H%M%S-%f")
        with open(os.path.join(store, "%s_%s_%s.json" % (company, user, stamp)), "w", encoding="utf-8") as out:
            json.dump(parsed, out)
    except OSError:
        return -5
    return 0


def main():
    port, accounts_file, store = int(sys.argv[1]), sys.argv[2], sys.argv[3]
    with open(accounts_file, encoding="utf-8") as f:
        accounts = json.load(f)

    class Handler(http.server.BaseHTTPRequestHandler):
        def do_POST(self):
            length = int(self.headers.get("Content-Length", 0))
            result = answer(self.rfile.read(length).decode("utf-8"), accounts, store)
            reply = str(result).encode()
            self.send_response(200)
            self.send_header("Content-Type", "text/plain")
            self.send_header("Content-Length", str(len(reply)))
            self.end_headers()
            self.wfile.write(reply)

    http.server.HTTPServer(("127.0.0.1", port), Handler).serve_forever()


if __name__ == "__main__":
    main()
