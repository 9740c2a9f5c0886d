#!/usr/bin/env python3
"""Example client of the pipe command server: plays the desktop shell extension's part.

Connects to the server's pipe (\\\\.\\pipe\\NAME, a Unix-domain socket at /tmp/NAME under the
kernel32 stand-in), sends one command in the XML that VectorCommands.ProcessXML reads, in UTF-16
as the server decodes it, and prints the answer. Each item is a Details entry: its location (S3 or
PC), its name and the current folder.

    python3 pipe_client.py SOCKET COMMAND LOC NAME CURRENTDIR [LOC NAME CURRENTDIR ...]
    e.g. python3 pipe_client.py /tmp/NAME List S3 /$/mybucket/ /$/
where NAME is the last part of the server's pipe name (PipeServer.Server.PipeName).
"""
import argparse
import socket
from xml.sax.saxutils import escape

parser = argparse.ArgumentParser()
parser.add_argument('socket')
parser.add_argument('command')
parser.add_argument('items', nargs='+', help='LOC NAME CURRENTDIR, repeated')
args = parser.parse_args()
items = [args.items[i:i + 3] for i in range(0, len(args.items), 3)]

root = 'IxdaTec'  # the root element the server's ProcessXML looks for
details = ''.join('<Details><Loc>%s</Loc><Name>%s</Name><CurrentDir>%s</CurrentDir></Details>'
                  % tuple(escape(v) for v in item) for item in items)
xml = '<%s><Command>%s</Command>%s<More>-1</More></%s>' % (root, escape(args.command), details, root)
with socket.socket(socket.AF_UNIX) as s:
    s.connect(args.socket)
    s.sendall(xml.encode('utf-16-le'))
    answer = b''
    while not answer.endswith(b'\x00\x00'):
        chunk = s.recv(4096)
        if not chunk:
            break
        answer += chunk
print(answer.decode('utf-16-le', 'replace').rstrip('\x00'))
