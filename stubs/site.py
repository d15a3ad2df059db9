#!/usr/bin/env python3
"""更新サイト http://updates.example/liveanimation/ の代役 (ここからは届かないため)。
使い方: site.py サイトフォルダ ポート (0 なら空いているポート)
127.0.0.1 だけで待ち受け、http_proxy 経由の絶対形式のリクエストを受ける。待ち受けたポートを1行出す。"""
import http.server, os, re, sys
from urllib.parse import urlsplit

site = sys.argv[1]


class Handler(http.server.BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlsplit(self.path)
        path = url.path.removeprefix("/liveanimation/")
        if path == "LatestVersion.php" and url.query == "Q=AutoUpdate":
            # package/LiveAnimation_N_dif.zip の一番大きい N が最新版
            names = os.listdir(os.path.join(site, "package"))
            body = str(max(int(m[1]) for n in names if (m := re.fullmatch(r"LiveAnimation_(\d+)_dif\.zip", n)))).encode()
        elif path != url.path and os.path.isfile(os.path.join(site, path)):
            body = open(os.path.join(site, path), "rb").read()
        else:
            return self.send_error(404)
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


server = http.server.HTTPServer(("127.0.0.1", int(sys.argv[2])), Handler)
print(server.server_address[1], flush=True)
server.serve_forever()
