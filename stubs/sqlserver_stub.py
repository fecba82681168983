#!/usr/bin/env python3
"""Stand-in for the customer's SQL Servers (the licence servers). The program's tests and the
README start use it in place of a real SQL Server. It is a small TDS server over SQLite files,
one file a database. Python 3 standard library only.

Start:  python3 stubs/sqlserver_stub.py --port P --data DIR --login L --password W [--exit-with-parent]

It listens on 127.0.0.1:P and speaks the part of TDS 7.4 that Mono's System.Data.SqlClient uses:
  PRELOGIN   -> answered with encryption "not supported", so the login is not wrapped in TLS.
  LOGIN7     -> user L with password W only (else error 18456 "Login failed for user 'x'.").
                The database named in the login is DIR/<name>.db (name matched case-insensitively;
                empty means master); a missing one gives error 4060 "Cannot open database ...".
  SQL batch  -> the statement text goes to SQLite as it is. A result set comes back with every
                column as NVARCHAR (NVARCHAR(MAX) when a value is longer than 4000 characters);
                other statements answer DONE with the changes count. A SQLite error becomes an
                ERROR token (number 50000, class 16), so the client throws SqlException.
  RPC (sp_executesql, i.e. commands with parameters) and other requests -> ERROR "not supported".
  ATTENTION  -> (command timeout or Cancel) interrupts a running statement and is acknowledged.
  RESETCONNECTION (connection pooling) rolls back an open transaction. Many concurrent connections
  (one thread each), many requests per connection, messages of many packets are all fine.

Database master is DIR/master.db if present, else an in-memory SQLite database. In master a
temporary table sysdatabases(name) holds the names of the DIR/*.db files (without .db) plus
'master'; it is refilled on each login and connection reset, so files created later appear.
SQLite's LIKE is case-insensitive for ASCII, as SQL Server's default collation is.
"""
import argparse, os, select, socketserver, sqlite3, struct, sys, threading, time

PRELOGIN, LOGIN7, BATCH, RPC, ATTENTION, REPLY = 0x12, 0x10, 0x01, 0x03, 0x06, 0x04
EOM, RESET, RESET_SKIPTRAN = 0x01, 0x08, 0x10
DONE_ERROR, DONE_COUNT, DONE_ATTN = 0x02, 0x10, 0x20
COLLATION = bytes.fromhex('0904d00034')   # SQL_Latin1_General_CP1_CI_AS
TDS_VERSION = 0x74000004                   # TDS 7.4
SERVER_VERSION = (11, 0, 2100)             # claims to be version 11.0
SERVER_NAME = 'SQLSTUB'
NVARCHAR, PLP_MAX = 0xE7, 0xFFFF
CURCMD = {'select': 0xC1, 'insert': 0xC3, 'replace': 0xC3, 'delete': 0xC4, 'update': 0xC5}


# ---- token builders --------------------------------------------------------------------------
def b_varchar(s):          # 1-byte character count + UTF-16LE
    b = s.encode('utf-16le', 'surrogatepass')
    return bytes([len(b) // 2]) + b


def us_varchar(s):         # 2-byte character count + UTF-16LE
    b = s.encode('utf-16le', 'surrogatepass')
    return struct.pack('<H', len(b) // 2) + b


def token(tok, body):      # token with a 2-byte length
    return struct.pack('<BH', tok, len(body)) + body


def envchange(kind, new, old):
    return token(0xE3, bytes([kind]) + new + old)


def error(number, msg, cls=16, state=1):
    return token(0xAA, struct.pack('<iBB', number, state, cls) + us_varchar(msg)
                 + b_varchar(SERVER_NAME) + b_varchar('') + struct.pack('<i', 1))


def done(status=0, count=0, curcmd=0):
    return struct.pack('<BHHQ', 0xFD, status, curcmd, count)


def loginack():
    major, minor, build = SERVER_VERSION
    return token(0xAD, bytes([1]) + struct.pack('>I', TDS_VERSION) + b_varchar('Microsoft SQL Server')
                 + struct.pack('>BBH', major, minor, build))


def as_text(v):
    if isinstance(v, bytes):
        return '0x' + v.hex().upper()
    return v if isinstance(v, str) else str(v)


def result_set(names, rows):
    """COLMETADATA + ROW tokens; every column NVARCHAR(4000), or NVARCHAR(MAX) if needed."""
    rows = [[None if v is None else as_text(v).encode('utf-16le', 'surrogatepass') for v in r]
            for r in rows]
    big = [any(r[i] is not None and len(r[i]) > 8000 for r in rows) for i in range(len(names))]
    out = [struct.pack('<BH', 0x81, len(names))]
    for name, is_big in zip(names, big):   # UserType, Flags (nullable), type, max length
        out.append(struct.pack('<IHBH', 0, 0x0001, NVARCHAR, PLP_MAX if is_big else 8000)
                   + COLLATION + b_varchar(name or ''))
    for r in rows:
        out.append(b'\xD1')
        for v, is_big in zip(r, big):
            if not is_big:
                out.append(b'\xFF\xFF' if v is None else struct.pack('<H', len(v)) + v)
            elif v is None:
                out.append(b'\xFF' * 8)                                # PLP NULL
            else:                                                     # PLP: total, chunk, end
                out.append(struct.pack('<Q', len(v)) + (struct.pack('<I', len(v)) + v if v else b'')
                           + b'\0\0\0\0')
    return b''.join(out)


# ---- the server ------------------------------------------------------------------------------
class Handler(socketserver.BaseRequestHandler):
    def setup(self):
        self.packet_size, self.db, self.dbname, self.buf = 4096, None, None, b''

    def recv_exact(self, n):
        while len(self.buf) < n:
            chunk = self.request.recv(65536)
            if not chunk:
                raise EOFError
            self.buf += chunk
        data, self.buf = self.buf[:n], self.buf[n:]
        return data

    def read_message(self):
        """One TDS message (one or more packets): (type, status of first packet, payload)."""
        parts, first_status = [], None
        while True:
            typ, status, length = struct.unpack('>BBH', self.recv_exact(8)[:4])
            first_status = status if first_status is None else first_status
            parts.append(self.recv_exact(length - 8))
            if status & EOM:
                return typ, first_status, b''.join(parts)

    def send(self, payload):
        step = self.packet_size - 8
        chunks = [payload[i:i + step] for i in range(0, len(payload), step)] or [b'']
        for i, chunk in enumerate(chunks):
            last = i == len(chunks) - 1
            header = struct.pack('>BBHHBB', REPLY, EOM if last else 0, len(chunk) + 8, 0, (i + 1) % 256, 0)
            self.request.sendall(header + chunk)

    def handle(self):
        try:
            while True:
                typ, status, data = self.read_message()
                if typ == PRELOGIN:
                    self.send(self.prelogin())
                elif typ == LOGIN7:
                    if not self.login(data):
                        return
                elif typ == ATTENTION:
                    self.send(done(DONE_ATTN))
                elif self.db is None:
                    self.send(error(18456, 'Login failed: not logged in.', 14) + done(DONE_ERROR))
                else:
                    if status & (RESET | RESET_SKIPTRAN):
                        self.reset(status)
                    if typ == BATCH:
                        self.send(self.batch(data))
                    else:
                        what = 'RPC requests (sp_executesql, parameters)' if typ == RPC else 'TDS message type 0x%02X' % typ
                        self.send(error(50000, 'SQL Server stand-in: %s not supported.' % what) + done(DONE_ERROR))
        except (EOFError, ConnectionError):
            pass
        finally:
            if self.db is not None:
                self.db.close()

    def prelogin(self):
        major, minor, build = SERVER_VERSION
        options = [(0x00, struct.pack('>BBHH', major, minor, build, 0)),  # VERSION
                   (0x01, b'\x02'),                                       # ENCRYPTION: not supported
                   (0x02, b'\x00'),                                       # INSTOPT: instance ok
                   (0x03, b''),                                           # THREADID
                   (0x04, b'\x00')]                                       # MARS: off
        offset, head, body = 5 * len(options) + 1, b'', b''
        for opt, value in options:
            head += struct.pack('>BHH', opt, offset + len(body), len(value))
            body += value
        return head + b'\xFF' + body

    def login(self, data):
        def field(pos):           # offset/length (in characters) pair at pos, as bytes
            off, n = struct.unpack_from('<HH', data, pos)
            return data[off:off + 2 * n]
        user = field(40).decode('utf-16le', 'replace')
        password = bytes((((b ^ 0xA5) << 4) & 0xF0) | ((b ^ 0xA5) >> 4) for b in field(44))
        database = field(68).decode('utf-16le', 'replace').strip() or 'master'
        asked_size, flags3 = struct.unpack_from('<I', data, 8)[0], data[27]
        srv = self.server
        if user.lower() != srv.login.lower() or password.decode('utf-16le', 'replace') != srv.password:
            self.send(error(18456, "Login failed for user '%s'." % user, 14) + done(DONE_ERROR))
            log("login failed for user %r" % user)
            return False
        path = srv.find_db(database)
        if path is None and database.lower() != 'master':
            self.send(error(4060, 'Cannot open database "%s" requested by the login. The login failed.'
                            % database, 11) + done(DONE_ERROR))
            log("login for missing database %r" % database)
            return False
        self.dbname = os.path.basename(path)[:-3] if path else 'master'
        self.db = sqlite3.connect(path or ':memory:', timeout=30, isolation_level=None,
                                  check_same_thread=False)
        self.db.text_factory = lambda b: b.decode('utf-8', 'replace')
        self.db.set_progress_handler(self.attention_pending, 20000)
        self.refresh_sysdatabases()
        size = min(max(asked_size, 512), 32767) if asked_size else 4096
        reply = (envchange(1, b_varchar(self.dbname), b_varchar('master'))
                 + envchange(7, bytes([5]) + COLLATION, b'\x00')
                 + envchange(2, b_varchar('us_english'), b_varchar(''))
                 + loginack()
                 + (b'\xAE\xFF' if flags3 & 0x10 else b'')    # FEATUREEXTACK: no features
                 + envchange(4, b_varchar(str(size)), b_varchar('4096'))
                 + done())
        self.send(reply)
        self.packet_size = size
        return True

    def refresh_sysdatabases(self):
        if self.dbname.lower() != 'master':
            return
        names = self.server.db_names()
        names += [] if 'master' in map(str.lower, names) else ['master']
        self.db.execute('CREATE TEMP TABLE IF NOT EXISTS sysdatabases(name TEXT)')
        self.db.execute('DELETE FROM temp.sysdatabases')
        self.db.executemany('INSERT INTO temp.sysdatabases(name) VALUES (?)', [(n,) for n in names])

    def attention_pending(self):
        """SQLite progress handler: a non-zero answer interrupts the running statement."""
        if not self.buf and select.select([self.request], [], [], 0)[0]:
            chunk = self.request.recv(65536)
            if not chunk:
                return 1          # client gone
            self.buf += chunk
        return 1 if self.buf[:1] == bytes([ATTENTION]) else 0

    def reset(self, status):
        if status & RESET and self.db.in_transaction:
            self.db.rollback()
        self.refresh_sysdatabases()

    def batch(self, data):
        headers_len = struct.unpack_from('<I', data)[0] if len(data) >= 4 else 0
        sql = data[headers_len:].decode('utf-16le', 'replace')
        try:
            cur = self.db.execute(sql)
            if cur.description is None:
                words = sql.split(None, 1)
                curcmd = CURCMD.get(words[0].lower(), 0) if words else 0
                return done(DONE_COUNT, cur.rowcount, curcmd) if cur.rowcount >= 0 else done()
            rows = cur.fetchall()
            return result_set([d[0] for d in cur.description], rows) + done(DONE_COUNT, len(rows), 0xC1)
        except (sqlite3.Error, ValueError, OverflowError) as e:
            if self.buf[:1] == bytes([ATTENTION]):      # interrupted by the client's ATTENTION
                self.read_message()
                return done(DONE_ATTN)
            return error(50000, str(e)) + done(DONE_ERROR)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True

    def __init__(self, port, data_dir, login, password):
        super().__init__(('127.0.0.1', port), Handler)
        self.data_dir, self.login, self.password = data_dir, login, password

    def db_names(self):
        return [f[:-3] for f in os.listdir(self.data_dir)
                if f.lower().endswith('.db') and os.path.isfile(os.path.join(self.data_dir, f))]

    def find_db(self, name):
        for n in self.db_names():
            if n.lower() == name.lower():
                return os.path.join(self.data_dir, n + '.db')
        return None


def log(msg):
    print('sqlserver_stub: ' + msg, file=sys.stderr, flush=True)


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
    ap = argparse.ArgumentParser(description='SQL Server stand-in: a small TDS 7.4 server over '
                                 'SQLite files (DIR/<name>.db is database <name>), on 127.0.0.1.')
    ap.add_argument('--port', type=int, required=True, help='TCP port (0 picks a free one)')
    ap.add_argument('--data', required=True, metavar='DIR', help='directory of <database>.db files')
    ap.add_argument('--login', required=True, help='the only accepted SQL login (user name)')
    ap.add_argument('--password', required=True, help="that login's password")
    ap.add_argument('--exit-with-parent', action='store_true', help='end when the starting process ends')
    args = ap.parse_args()
    if args.exit_with_parent:
        exit_with_parent()
    if not os.path.isdir(args.data):
        ap.error('--data %s is not a directory' % args.data)
    server = Server(args.port, os.path.abspath(args.data), args.login, args.password)
    log('listening on 127.0.0.1:%d, databases in %s' % (server.server_address[1], args.data))
    try:
        server.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
