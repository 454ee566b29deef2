# Stand-in for the download server (not the real one): a proxy that answers CONNECT download.updates.example:443
# with TLS under the certificate in CERT (key and certificate in one PEM file), then GET /download/... inside it
# with the file at the URL's path in a folder.
# Usage: python3 stubs/server.py PORT FOLDER CERT; the updater reaches it with http_proxy=http://127.0.0.1:PORT
import functools, http.server, ssl, sys, urllib.parse

context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[3])

class Handler(http.server.SimpleHTTPRequestHandler):
    def do_CONNECT(self):
        self.send_response(200)
        self.end_headers()
        self.request = context.wrap_socket(self.connection, server_side=True)
        self.setup()
        self.close_connection = False

    def do_GET(self):
        self.path = urllib.parse.urlsplit(self.path).path
        super().do_GET()

handler = functools.partial(Handler, directory=sys.argv[2])
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), handler).serve_forever()
