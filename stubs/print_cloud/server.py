#!/usr/bin/env python3
# Stand-in for the print cloud that config\config.ini names (BradeNexSV, BradeNexUI,
# url_preview_pw). It is not the real service: it looks labels up in labels.json beside it,
# serves the files in files/ and the DLabel preview page preview_pw.html, on 127.0.0.1.
#
#   python3 stubs/print_cloud/server.py [port]        (default 8190)
#
# POST .../aprint/api/common/print_worer/getLabelByCode  {"tenantId": 1, "code": "BT-001"}
# GET  .../files/<name>                                 a file of files/
# GET  .../preview_pw.html                              the preview page (its script turns raw
#                                                       rows into the label engine's element data)
import json
import os
import sys
from http.server import HTTPServer, BaseHTTPRequestHandler
from urllib.parse import urlparse, unquote

HERE = os.path.dirname(os.path.abspath(__file__))
TYPES = {".html": "text/html; charset=utf-8", ".csv": "text/csv; charset=utf-8", ".png": "image/png",
         ".txt": "text/plain; charset=utf-8", ".json": "application/json"}


class Handler(BaseHTTPRequestHandler):
    def answer(self, status, body, content_type):
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def answer_json(self, data):
        self.answer(200, json.dumps(data, ensure_ascii=False).encode("utf-8"), "application/json; charset=utf-8")

    def do_POST(self):
        path = urlparse(self.path).path
        length = int(self.headers.get("Content-Length") or 0)
        try:
            para = json.loads(self.rfile.read(length).decode("utf-8") or "{}")
        except ValueError as e:
            return self.answer_json({"ok": False, "error": "bad request: %s" % e})
        if not path.endswith("/aprint/api/common/print_worer/getLabelByCode"):
            return self.answer(404, b"not found", "text/plain")
        with open(os.path.join(HERE, "labels.json"), encoding="utf-8") as f:
            labels = json.load(f)
        for label in labels:
            if str(label.get("tenantId")) == str(para.get("tenantId")) and label.get("code") == para.get("code"):
                found = {k: v for k, v in label.items() if k not in ("tenantId", "code")}
                return self.answer_json(dict(found, ok=True))
        self.answer_json({"ok": False, "error": "label %s of tenant %s not found" % (para.get("code"), para.get("tenantId"))})

    def do_GET(self):
        path = unquote(urlparse(self.path).path)
        if path.endswith("/preview_pw.html"):
            file = os.path.join(HERE, "preview_pw.html")
        elif "/files/" in path:
            file = os.path.join(HERE, "files", os.path.basename(path))
        else:
            file = ""
        if not os.path.isfile(file):
            return self.answer(404, b"not found", "text/plain")
        with open(file, "rb") as f:
            body = f.read()
        self.answer(200, body, TYPES.get(os.path.splitext(file)[1], "application/octet-stream"))

    def log_message(self, fmt, *args):
        sys.stdout.write("print_cloud: " + (fmt % args) + "\n")
        sys.stdout.flush()


if __name__ == "__main__":
    port = int(sys.argv[1]) if len(sys.argv) > 1 else 8190
    print("print_cloud: http://127.0.0.1:%d/" % port, flush=True)
    HTTPServer(("127.0.0.1", port), Handler).serve_forever()
