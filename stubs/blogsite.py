#!/usr/bin/env python3
"""Stand-in for the blog site whose front list BoKeYuan reads (the real site can't be reached here).

Serves /sitehome/p/<n>: page n of the posts of blogs.json, PAGE_SIZE a page, as the HTML that
BoKeYuan parses (div.post-item with its title link, summary, author and date). Pages past the
end have no posts. Usage: blogsite.py PORT
"""
import html
import json
import os
import re
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

PAGE_SIZE = 8
POSTS = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'blogs.json'), encoding='utf-8'))


def page(n):
    items = []
    for post in POSTS[(n - 1) * PAGE_SIZE:n * PAGE_SIZE]:
        e = {k: html.escape(v) for k, v in post.items()}
        items.append(f'''<div class="post-item">
  <a class="post-item-title" href="{e['url']}">{e['title']}</a>
  <p class="post-item-summary">{e['summary']}</p>
  <div class="post-item-foot"><a class="post-item-author">{e['author']}</a> <span class="post-item-date">{e['date']}</span></div>
</div>''')
    return f'<html><head><meta charset="utf-8"><title>首页 第{n}页</title></head><body>\n' + '\n'.join(items) + '\n</body></html>'


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        m = re.fullmatch(r'/sitehome/p/(\d+)', self.path.split('?')[0])
        if not m or int(m.group(1)) < 1:
            self.send_error(404)
            return
        body = page(int(m.group(1))).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'text/html; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
