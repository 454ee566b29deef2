# Stand-in for the download server (not the real one): answers proxy-form GET requests
# (GET http://download.updates.example/download/...) with the file at the URL's path in a folder.
# Usage: python3 stubs/server.py PORT FOLDER; the updater reaches it with http_proxy=http://127.0.0.1:PORT
import functools, http.server, sys, urllib.parse

class Handler(http.server.SimpleHTTPRequestHandler):
    def do_GET(self):
        self.path = urllib.parse.urlsplit(self.path).path
        super().do_GET()

handler = functools.partial(Handler, directory=sys.argv[2])
http.server.ThreadingHTTPServer(("127.0.0.1", int(sys.argv[1])), handler).serve_forever()
