#!/usr/bin/env python3
"""Stand-in for the maker's update web service and download site, and for its licence
services (which always refuse). The program's tests and the README start use it in place of
the real servers. Python 3 standard library only.

Start:  python3 stubs/webservice_stub.py --port P --root DIR [--exit-with-parent]

It runs one HTTP server on 127.0.0.1:P.
  GET  /<name>   serves DIR/<name>. Doubled slashes ("//SetupX.exe") are fine. If the path is
                 not found, DIR/<last path part> is tried, then a case-insensitive match.
                 Unknown file: 404.
  POST (any path, e.g. /Actualizacoes.asmx, /wsLicencas.asmx, /VerbaService.asmx) takes a SOAP
                 1.1 envelope. It picks the method from the header
                 SOAPAction: "http://tempuri.org/<Method>", or else from the body element name:
    GetServiceVersions(key, service) -> DataTable "Table"(ServiceVersion): the catalog's version
    ListaAplicacoes2(LicID, key)      -> DataSet "Table"(filename, filedesc, filedate, filesize,
                                        filever, parent, fileicon): the catalog's applications
                                        whose licids include LicID (case-insensitive)
    Licenca(LicID, key)              -> DataSet "Table"(haspID, lic) with no rows (always refuses)
    GetLic(LicID)                    -> "" (always refuses)
    any other method                 -> SOAP fault, HTTP 500

The catalog is DIR/catalog.json. It is read again on every request:
  {"ServiceVersion": "1.0.0.0",
   "applications": [
     {"filename": "WSuporte.exe", "filedesc": "Suporte de Aplicações", "filever": "2.1.0",
      "parent": "", "licids": ["LIC1"], "icon": "optional/relative.bmp"}
   ]}
Application X.exe is downloaded as DIR/X.zip, which holds X.exe. A .zip application
(irs.zip, imagensoficiaisXXX.zip) is served as itself. An application whose zip is missing
from DIR is left out of the list. filesize is the zip's size. filedate is the date_time of the
zip entry named like the application; for a .zip application it is the newest entry's date
(the zip's mtime if it has no entries). filedate is written as local time with no offset.
fileicon holds the bytes of DIR/<icon>, or a blank 16x16 24-bit BMP when there is no icon.
"""
import argparse
import base64
import datetime
import json
import os
import struct
import sys
import threading
import time
import urllib.parse
import zipfile
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from xml.sax.saxutils import escape

SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/"
TEMPURI = "http://tempuri.org/"
ROOT = "."


def blank_bmp(w=16, h=16):
    """A white w x h 24-bit BMP (rows padded to 4 bytes), as System.Drawing reads it."""
    row = (w * 3 + 3) & ~3
    pixels = (b"\xff" * (w * 3) + b"\0" * (row - w * 3)) * h
    info = struct.pack("<IiiHHIIiiII", 40, w, h, 1, 24, 0, len(pixels), 2835, 2835, 0, 0)
    head = struct.pack("<2sIHHI", b"BM", 14 + len(info) + len(pixels), 0, 0, 14 + len(info))
    return head + info + pixels


def find_file(rel):
    """Path of the file DIR/rel (also trying its last part, and any case), or None."""
    root = os.path.realpath(ROOT)
    parts = [p for p in rel.replace("\\", "/").split("/") if p not in ("", ".")]
    if not parts or ".." in parts:
        return None
    for cand in (parts, parts[-1:]):
        path = os.path.join(root, *cand)
        if os.path.isfile(path):
            return path
        folder, name = os.path.split(path)
        if os.path.isdir(folder):
            for entry in os.listdir(folder):
                if entry.lower() == name.lower() and os.path.isfile(os.path.join(folder, entry)):
                    return os.path.join(folder, entry)
    return None


def load_catalog():
    with open(os.path.join(ROOT, "catalog.json"), encoding="utf-8-sig") as f:
        return json.load(f)


def zip_date(zpath, app_name):
    """Date of the app's entry in the zip (a .zip app: the newest entry), else the zip's mtime."""
    stamp = None
    try:
        with zipfile.ZipFile(zpath) as z:
            infos = z.infolist()
            if not app_name.lower().endswith(".zip"):
                infos = [i for i in infos
                         if i.filename.replace("\\", "/").rsplit("/", 1)[-1].lower() == app_name.lower()]
            if infos:
                stamp = datetime.datetime(*max(i.date_time for i in infos))
    except (zipfile.BadZipFile, OSError):
        pass
    return stamp or datetime.datetime.fromtimestamp(os.path.getmtime(zpath)).replace(microsecond=0)


def dataset_xml(columns, rows, table="Table"):
    """Inner XML of a DataSet/DataTable result: inline XSD schema, then the rows (no namespace)."""
    cols = "".join('<xs:element name="%s" type="xs:%s" minOccurs="0" />' % (n, t) for n, t in columns)
    out = ['<xs:schema id="NewDataSet" xmlns="" xmlns:xs="http://www.w3.org/2001/XMLSchema" '
           'xmlns:msdata="urn:schemas-microsoft-com:xml-msdata">'
           '<xs:element name="NewDataSet" msdata:IsDataSet="true" msdata:UseCurrentLocale="true">'
           '<xs:complexType><xs:choice minOccurs="0" maxOccurs="unbounded">'
           '<xs:element name="%s"><xs:complexType><xs:sequence>%s</xs:sequence></xs:complexType>'
           '</xs:element></xs:choice></xs:complexType></xs:element></xs:schema>' % (table, cols)]
    for row in rows:
        cells = "".join("<%s>%s</%s>" % (n, escape(str(row[n])), n)
                        for n, _ in columns if row.get(n) is not None)
        out.append('<%s xmlns="">%s</%s>' % (table, cells, table))
    return "".join(out)


def get_service_versions(p):
    version = str(load_catalog().get("ServiceVersion", ""))
    return dataset_xml([("ServiceVersion", "string")], [{"ServiceVersion": version}])


APP_COLUMNS = [("filename", "string"), ("filedesc", "string"), ("filedate", "dateTime"),
               ("filesize", "int"), ("filever", "string"), ("parent", "string"),
               ("fileicon", "base64Binary")]


def lista_aplicacoes2(p):
    licid = p.get("LicID", "").strip().lower()
    rows = []
    for app in load_catalog().get("applications", []):
        if licid not in [str(x).strip().lower() for x in app.get("licids", [])]:
            continue
        name = app["filename"]
        zname = name if name.lower().endswith(".zip") else os.path.splitext(name)[0] + ".zip"
        zpath = find_file(zname)
        if zpath is None:
            continue
        icon_path = find_file(app["icon"]) if app.get("icon") else None
        if app.get("icon") and icon_path is None:
            print("catalog icon not found: %s" % app["icon"], file=sys.stderr)
        if icon_path:
            with open(icon_path, "rb") as f:
                icon = f.read()
        else:
            icon = blank_bmp()
        rows.append({"filename": name, "filedesc": app.get("filedesc", ""),
                     "filedate": zip_date(zpath, name).strftime("%Y-%m-%dT%H:%M:%S"),
                     "filesize": os.path.getsize(zpath), "filever": app.get("filever", ""),
                     "parent": app.get("parent", ""),
                     "fileicon": base64.b64encode(icon).decode("ascii")})
    return dataset_xml(APP_COLUMNS, rows)


def licenca(p):
    return dataset_xml([("haspID", "string"), ("lic", "string")], [])


def get_lic(p):
    return escape("")  # a string result is its escaped text


METHODS = {"GetServiceVersions": get_service_versions, "ListaAplicacoes2": lista_aplicacoes2,
           "Licenca": licenca, "GetLic": get_lic}


def envelope(body):
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" '
            'xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" '
            'xmlns:xsd="http://www.w3.org/2001/XMLSchema"><soap:Body>%s</soap:Body></soap:Envelope>'
            % (SOAP_NS, body)).encode("utf-8")


def fault(code, text):
    return envelope("<soap:Fault><faultcode>soap:%s</faultcode><faultstring>%s</faultstring>"
                    "</soap:Fault>" % (code, escape(text)))


def local(tag):
    return tag.rsplit("}", 1)[-1]


class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"  # answers 100-continue; every answer has Content-Length

    def reply(self, status, ctype, data, head_only=False):
        self.send_response(status)
        self.send_header("Content-Type", ctype)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        if not head_only:
            self.wfile.write(data)

    def do_GET(self, head_only=False):
        rel = urllib.parse.unquote(urllib.parse.urlsplit(self.path).path)
        path = find_file(rel)
        if path is None:
            return self.reply(404, "text/plain; charset=utf-8", b"not found\n", head_only)
        with open(path, "rb") as f:
            data = f.read()
        self.reply(200, "application/octet-stream", data, head_only)

    def do_HEAD(self):
        self.do_GET(head_only=True)

    def read_body(self):
        if "chunked" in self.headers.get("Transfer-Encoding", "").lower():
            data = b""
            while True:
                size = int(self.rfile.readline().split(b";")[0].strip() or b"0", 16)
                chunk = self.rfile.read(size + 2)[:size] if size else b""
                if not size:
                    while self.rfile.readline() not in (b"\r\n", b"\n", b""):
                        pass
                    return data
                data += chunk
        return self.rfile.read(int(self.headers.get("Content-Length", 0)))

    def do_POST(self):
        body = self.read_body()
        xml_type = "text/xml; charset=utf-8"
        try:
            envelope_el = ET.fromstring(body)
            soap_body = next((e for e in envelope_el if local(e.tag) == "Body"), None)
            call = soap_body[0] if soap_body is not None and len(soap_body) else None
        except ET.ParseError as e:
            return self.reply(500, xml_type, fault("Client", "bad XML: %s" % e))
        action = self.headers.get("SOAPAction", "").strip().strip('"').strip()
        method = action.rstrip("/").rsplit("/", 1)[-1] if action else ""
        if not method and call is not None:
            method = local(call.tag)
        if method not in METHODS:
            return self.reply(500, xml_type, fault("Client", "Unknown method: %r" % method))
        params = {local(e.tag): (e.text or "") for e in (call if call is not None else [])}
        try:
            result = METHODS[method](params)
        except Exception as e:  # a broken catalog or file shows up as a fault, not a hang
            return self.reply(500, xml_type, fault("Server", "%s: %s" % (type(e).__name__, e)))
        self.reply(200, xml_type, envelope('<%sResponse xmlns="%s"><%sResult>%s</%sResult></%sResponse>'
                                           % (method, TEMPURI, method, result, method, method)))


def exit_with_parent():
    """Ends this process once the process that started it is gone (a test host may be killed
    before it can stop its stand-ins)."""
    ppid = os.getppid()

    def watch():
        while os.getppid() == ppid:
            time.sleep(0.5)
        os._exit(0)
    threading.Thread(target=watch, daemon=True).start()


def main():
    global ROOT
    ap = argparse.ArgumentParser(description="Stand-in update web service, download site and "
                                 "(always refusing) licence services on 127.0.0.1.")
    ap.add_argument("--port", type=int, required=True, help="TCP port to listen on")
    ap.add_argument("--root", required=True, help="folder with catalog.json and the files to serve")
    ap.add_argument("--exit-with-parent", action="store_true", help="end when the starting process ends")
    args = ap.parse_args()
    if args.exit_with_parent:
        exit_with_parent()
    ROOT = os.path.abspath(args.root)
    server = ThreadingHTTPServer(("127.0.0.1", args.port), Handler)
    print("webservice stub on http://127.0.0.1:%d/ serving %s" % (server.server_port, ROOT), flush=True)
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass
    finally:
        server.server_close()


if __name__ == "__main__":
    main()
