# Stand-in for the metrics web service MTLogger.asmx, a server that cannot be had here.
# It takes the LogReport call (SOAP 1.1, document/literal, namespace http://tempuri.org/, one
# DataSet argument), appends each received MetricsData row to a file as one line of
# name=value fields joined by tabs, and answers an empty LogReportResponse.
# Usage: python3 metrics.py PORT LOGFILE
import sys
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

RESPONSE = (b'<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            b'<soap:Body><LogReportResponse xmlns="http://tempuri.org/" /></soap:Body></soap:Envelope>')
DIFFGRAM = '{urn:schemas-microsoft-com:xml-diffgram-v1}diffgram'


def local(tag):
    return tag.rsplit('}', 1)[-1]


class Handler(BaseHTTPRequestHandler):
    # Keeps connections open as the client expects of a web service.
    protocol_version = 'HTTP/1.1'

    def do_POST(self):
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if 'LogReport' not in self.headers.get('SOAPAction', ''):
            self.send_error(500, 'unknown action')
            return
        rows = []
        for diffgram in ET.fromstring(body).iter(DIFFGRAM):
            for data in diffgram:
                if local(data.tag) == 'before':
                    continue
                for row in data:
                    rows.append('\t'.join('%s=%s' % (local(f.tag), f.text or '') for f in row))
        with open(sys.argv[2], 'a') as log:
            log.writelines(r + '\n' for r in rows)
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(RESPONSE)))
        self.end_headers()
        self.wfile.write(RESPONSE)


ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
