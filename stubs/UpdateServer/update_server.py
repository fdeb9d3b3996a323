#!/usr/bin/env python3
# Stand-in for the update server of AlvoNor.Core's DeploymentManager and FileProvider (the real
# one is on the internet). Not the real server: it builds a folder of the files the program
# downloads, in the plainest form the program reads, and serves it with Python's http.server on
# 127.0.0.1 only:
#   <root>/<app>/Versions.db  the published versions (gzip'd LorsaRa XML of ApplicationVersion)
#   <root>/<app>/Files.db     path and SHA-256 of every other file below <app> (PathWithCheckSum)
#   <root>/<app>/Data/DataSheets/Example.txt   a data file
#   <root>/<app>/Setup.exe    the installer the program would download (plain bytes, not a program)
# Files already in the folder are kept and listed in Files.db with their real checksums.
# Start: python3 update_server.py [--root DIR] [--app VentiCAD] [--version 2.4.6.0] [--port 0]
# It prints "serving http://127.0.0.1:<port>/" once it listens; point the program at it with the
# environment variable ALVONOR_UPDATE_SERVER=http://127.0.0.1:<port>/ .
import argparse
import base64
import datetime
import functools
import gzip
import hashlib
import http.server
import os
import tempfile
from xml.sax.saxutils import escape

INDEX_FILES = ("Versions.db", "Files.db")


def document(name, items):
    """The XML the LorsaRa reader reads: a data source content with its name, version and items."""
    return ('<?xml version="1.0" encoding="utf-8"?><Document version="0">'
            '<v t="LorsaRa.Data.XMLDataSourceBase+Content" id="1">'
            '<v n="Name" t="System.String">%s</v><v n="Version" t="System.String">1.0</v>'
            '<v n="Items" t="System.Object[]" id="2">%s</v></v></Document>') % (escape(name), "".join(items))


def version_item(number, date, notes, first_id):
    changes = "".join(
        '<i t="LorsaRa.Common.Collections.InvariantValue`1[System.String]" id="%d">'
        '<v n="Value" t="System.String">%s</v></i>' % (first_id + 2 + i, escape(note)) for i, note in enumerate(notes))
    return ('<i t="LorsaRa.Common.ServerTools.ApplicationVersion" id="%d">'
            '<v n="Version" t="System.String">%s</v>'
            '<v n="DateOfPublication" t="System.DateTime">%s</v>'
            '<v n="Changes" t="LorsaRa.Common.Collections.IMultiCulture`1[System.String][]" id="%d">%s</v></i>'
            % (first_id, number, date.strftime("%Y-%m-%dT00:00:00.0000000"), first_id + 1, changes))


def file_item(path, checksum, item_id):
    return ('<i t="AlvoNor.Core.PathWithCheckSum" id="%d"><v n="Path" t="System.String">%s</v>'
            '<v n="CheckSum" t="System.Byte[]">%s</v></i>' % (item_id, escape(path), base64.b64encode(checksum).decode()))


def write_gzip(path, text):
    with gzip.open(path, "wb") as f:
        f.write(text.encode("utf-8"))


def build(root, app, version):
    folder = os.path.join(root, app)
    data_file = os.path.join(folder, "Data", "DataSheets", "Example.txt")
    setup = os.path.join(folder, "Setup.exe")
    os.makedirs(os.path.dirname(data_file), exist_ok=True)
    if not os.path.exists(data_file):
        with open(data_file, "w") as f:
            f.write("Example data sheet served by stubs/UpdateServer.\n")
    if not os.path.exists(setup):
        with open(setup, "wb") as f:
            f.write(b"Installer placeholder of stubs/UpdateServer (not a program).\n")

    # The published version and the one before it, each with its release note.
    parts = [int(p) for p in version.split(".")]
    last = max([i for i, p in enumerate(parts) if p > 0] or [0])
    previous = ".".join(str(p - 1 if i == last and p > 0 else p) for i, p in enumerate(parts))
    today = datetime.date.today()
    items = [version_item(version, today, ["Changes in version %s" % version], 3)]
    if previous != version:
        items.append(version_item(previous, today - datetime.timedelta(days=30), ["Changes in version %s" % previous], 10))
    write_gzip(os.path.join(folder, "Versions.db"), document("Versions", items))

    files = []
    for directory, _, names in os.walk(folder):
        for name in sorted(names):
            full = os.path.join(directory, name)
            relative = os.path.relpath(full, folder).replace(os.sep, "/")
            if relative in INDEX_FILES:
                continue
            with open(full, "rb") as f:
                files.append(file_item(relative, hashlib.sha256(f.read()).digest(), 3 + len(files)))
    write_gzip(os.path.join(folder, "Files.db"), document("Files", files))


def main():
    parser = argparse.ArgumentParser(description=__doc__)
    parser.add_argument("--root", default=os.path.join(tempfile.gettempdir(), "AlvoNorUpdateServer"))
    parser.add_argument("--app", default="VentiCAD")
    parser.add_argument("--version", default="2.4.6.0")
    parser.add_argument("--port", type=int, default=0)
    args = parser.parse_args()

    build(args.root, args.app, args.version)
    handler = functools.partial(http.server.SimpleHTTPRequestHandler, directory=args.root)
    with http.server.ThreadingHTTPServer(("127.0.0.1", args.port), handler) as server:
        print("serving http://127.0.0.1:%d/" % server.server_address[1], flush=True)
        server.serve_forever()


if __name__ == "__main__":
    main()
