#!/usr/bin/env python3
"""Stand-in for the map service that GaoDeWebApi asks (the real one can't be reached here).

Answers, from mapdata.json, in the JSON shape that GaoDeWebApi reads:
  /v3/weather/weatherInfo?key=K&city=C  the live weather of a city (its name, its name without 市, or its adcode)
  /v3/ip?key=K&ip=A                     the city of an IPv4 address in one of the ranges
A missing key, an unknown city or an address in no range gets status "0".
Usage: mapservice.py PORT
"""
import ipaddress
import json
import os
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlparse

DATA = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), 'mapdata.json'), encoding='utf-8'))
LIVE = ('province', 'city', 'adcode', 'weather', 'temperature', 'winddirection', 'windpower', 'humidity', 'reporttime')
FAILED = {'status': '0', 'info': 'NOT_FOUND', 'infocode': '20003'}


def find_city(name):
    name = (name or '').strip()
    for c in DATA['cities']:
        if name and name in (c['city'], c['city'].rstrip('市'), c['adcode']):
            return c
    return None


def find_ip(text):
    try:
        address = ipaddress.IPv4Address((text or '').strip())
    except ValueError:
        return None
    for r in DATA['ips']:
        if ipaddress.IPv4Address(r['from']) <= address <= ipaddress.IPv4Address(r['to']):
            return find_city(r['adcode'])
    return None


def answer(path, query):
    if not query.get('key'):
        return {'status': '0', 'info': 'INVALID_USER_KEY', 'infocode': '10001'}
    if path == '/v3/weather/weatherInfo':
        c = find_city(query.get('city'))
        return {'status': '1', 'count': '1', 'info': 'OK', 'infocode': '10000', 'lives': [{k: c[k] for k in LIVE}]} if c else FAILED
    if path == '/v3/ip':
        c = find_ip(query.get('ip'))
        return {'status': '1', 'info': 'OK', 'infocode': '10000', 'province': c['province'], 'city': c['city'],
                'adcode': c['adcode'], 'rectangle': c['rectangle']} if c else FAILED
    return None


class Handler(BaseHTTPRequestHandler):
    def do_GET(self):
        url = urlparse(self.path)
        result = answer(url.path, {k: v[0] for k, v in parse_qs(url.query).items()})
        if result is None:
            self.send_error(404)
            return
        body = json.dumps(result, ensure_ascii=False).encode('utf-8')
        self.send_response(200)
        self.send_header('Content-Type', 'application/json; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
