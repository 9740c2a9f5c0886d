#!/usr/bin/env python3
"""Example client of the pipe command server: plays the desktop shell extension's part.

Connects to the server's pipe (\\\\.\\pipe\\NAME, a Unix-domain socket at /tmp/NAME under the
kernel32 stand-in), sends one command in the XML that VectorCommands.ProcessXML reads, in UTF-16
as the server decodes it, and prints the answer.

    python3 pipe_client.py SOCKET COMMAND S3|PC NAME [CURRENTDIR]
    e.g. python3 pipe_client.py /tmp/NAME List S3 /$/mybucket/
where NAME is the last part of the server's pipe name (PipeServer.Server.PipeName).
"""
import argparse
import socket
from xml.sax.saxutils import escape

parser = argparse.ArgumentParser()
parser.add_argument('socket')
parser.add_argument('command')
parser.add_argument('loc')
parser.add_argument('name')
parser.add_argument('currentdir', nargs='?', default='')
args = parser.parse_args()

root = 'IxdaTec'  # the root element the server's ProcessXML looks for
xml = ('<%s><Command>%s</Command><Details><Loc>%s</Loc><CurrentDir>%s</CurrentDir><Name>%s</Name>'
       '</Details><More>-1</More></%s>' % (root, escape(args.command), escape(args.loc),
                                          escape(args.currentdir), escape(args.name), root))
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
