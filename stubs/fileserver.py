# Stand-in for download.microsoft.com: a static HTTPS file server over stubs/downloads (placeholder
# installers at the paths the web role downloads), with the stubs' local certificate.
#   usage: python3 fileserver.py ADDRESS CERT KEY
import functools, http.server, os, ssl, sys

root = os.path.join(os.path.dirname(os.path.abspath(__file__)), "downloads")
handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=root)
server = http.server.ThreadingHTTPServer((sys.argv[1], 443), handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(sys.argv[2], sys.argv[3])
server.socket = context.wrap_socket(server.socket, server_side=True)
server.serve_forever()
