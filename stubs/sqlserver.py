# Stand-in for SQL Azure servers (<name>.database.windows.net:1433): a TDS server with TLS inside
# the pre-login, holding servers (one login and password each) and their databases on disk, seeded
# from sqlservers.json. It answers only the statements that the backup manager and the DacFx
# stand-in send; anything else gets a SQL error.
#   usage: python3 sqlserver.py ADDRESS CERT KEY SEED_FILE STATE_DIRECTORY
import json, os, re, socket, socketserver, ssl, struct, sys, threading, time

address, cert, key, seed_file, state = sys.argv[1:6]
lock = threading.Lock()
COLLATION = bytes([0x09, 0x04, 0xD0, 0x00, 0x34])
NAME = r"(\[(?:[^\]]|\]\])+\])"


class SqlError(Exception):
    def __init__(self, number, message, cls=16):
        super().__init__(message)
        self.number, self.cls = number, cls


# --- storage: STATE/<server>/<database>.json holds {"state": ..., "tables": {name: [columns, rows...]}}

def server_dir(server):
    return os.path.join(state, server)


def seed(server):
    """The server's login from the seed file, its databases seeded on first use."""
    with open(seed_file) as f:
        servers = json.load(f)
    if server not in servers:
        return None
    entry = servers[server]
    with lock:
        if not os.path.isdir(server_dir(server)):
            os.makedirs(server_dir(server))
            for name, tables in dict(entry.get("databases", {}), master={}).items():
                save(server, name, {"state": "ONLINE", "tables": tables})
    return entry


def load(server, name):
    path = os.path.join(server_dir(server), name.lower() + ".json")
    if not os.path.exists(path):
        return None
    with open(path) as f:
        return json.load(f)


def save(server, name, database):
    with open(os.path.join(server_dir(server), name.lower() + ".json"), "w") as f:
        json.dump(dict(database, name=name), f)


def databases(server):
    return [load(server, f[:-5]) for f in sorted(os.listdir(server_dir(server)))]


# --- TDS encoding

def b_varchar(text):
    return bytes([len(text)]) + text.encode("utf-16-le")


def us_varchar(text):
    return struct.pack("<H", len(text)) + text.encode("utf-16-le")


def done(token=0xFD, status=0, count=None):
    if count is not None:
        status |= 0x10
    return struct.pack("<BHHQ", token, status, 0xC1, count or 0)


def error(err, server):
    body = struct.pack("<iBB", err.number, 1, err.cls) + us_varchar(str(err)) + b_varchar(server) + b_varchar("") + struct.pack("<i", 1)
    return bytes([0xAA]) + struct.pack("<H", len(body)) + body


def env_change(kind, new, old):
    body = bytes([kind]) + new + old
    return bytes([0xE3]) + struct.pack("<H", len(body)) + body


def result_set(columns, rows):
    """A result set of NVARCHAR columns."""
    out = bytes([0x81]) + struct.pack("<H", len(columns))
    for column in columns:
        out += struct.pack("<IHBH", 0, 0x09, 0xE7, 8000) + COLLATION + b_varchar(column)
    for row in rows:
        out += bytes([0xD1])
        for value in row:
            data = str(value).encode("utf-16-le")
            out += struct.pack("<H", len(data)) + data
    return out


def unquote(name):
    return name[1:-1].replace("]]", "]")


# --- a connection

class Session(socketserver.BaseRequestHandler):
    def handle(self):
        self.sock, self.tls, self.buffer = self.request, None, b""
        try:
            self.prelogin()
            if self.login():
                while True:
                    kind, payload = self.read_message()
                    if kind == 0x01:
                        self.reply(self.batch(payload))
                    elif kind == 0x03:
                        self.reply(self.rpc(payload))
                    elif kind == 0x06:
                        self.reply(done(status=0x20))
        except (ConnectionError, EOFError, ssl.SSLError):
            pass

    # transport: TDS packets, inside TLS once the handshake is done
    def recv(self, size):
        while len(self.buffer) < size:
            if self.tls is None:
                data = self.sock.recv(65536)
            else:
                try:
                    data = self.tls.read(65536)
                except ssl.SSLWantReadError:
                    incoming = self.sock.recv(65536)
                    if not incoming:
                        raise EOFError()
                    self.tls_in.write(incoming)
                    continue
            if not data:
                raise EOFError()
            self.buffer += data
        data, self.buffer = self.buffer[:size], self.buffer[size:]
        return data

    def read_message(self):
        payload = b""
        while True:
            kind, status, length = struct.unpack(">BBH", self.recv(4))
            self.recv(4)
            payload += self.recv(length - 8)
            if status & 0x01:
                return kind, payload

    def send(self, data):
        if self.tls is None:
            self.sock.sendall(data)
        else:
            self.tls.write(data)
            self.sock.sendall(self.tls_out.read())

    def reply(self, payload, kind=0x04):
        for i in range(0, max(len(payload), 1), 4088):
            chunk = payload[i:i + 4088]
            last = i + 4088 >= len(payload)
            self.send(struct.pack(">BBHHBB", kind, 1 if last else 0, len(chunk) + 8, 0, 1, 0) + chunk)

    def prelogin(self):
        kind, payload = self.read_message()
        offered = 0
        i = 0
        while payload[i] != 0xFF:
            token, offset, length = struct.unpack(">BHH", payload[i:i + 5])
            if token == 0x01:
                offered = payload[offset]
            i += 5
        options = [(0x00, bytes([15, 0, 0x07, 0xD0, 0, 0])), (0x01, bytes([0x01 if offered in (1, 3) else 0x03])),
                   (0x02, b"\x00"), (0x04, b"\x00")]
        header, data = b"", b""
        offset = 5 * len(options) + 1
        for token, value in options:
            header += struct.pack(">BHH", token, offset + len(data), len(value))
            data += value
        self.reply(header + b"\xFF" + data)

        # TLS handshake, its records carried in pre-login packets
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.maximum_version = ssl.TLSVersion.TLSv1_2
        context.load_cert_chain(cert, key)
        self.tls_in, self.tls_out = ssl.MemoryBIO(), ssl.MemoryBIO()
        tls = context.wrap_bio(self.tls_in, self.tls_out, server_side=True)
        while True:
            try:
                tls.do_handshake()
                break
            except ssl.SSLWantReadError:
                if self.tls_out.pending:
                    self.reply(self.tls_out.read(), 0x12)
                self.tls_in.write(self.read_message()[1])
        if self.tls_out.pending:
            self.reply(self.tls_out.read(), 0x12)
        self.tls_in.write(self.buffer)
        self.tls, self.buffer = tls, b""

    def login(self):
        kind, payload = self.read_message()
        version = struct.unpack("<I", payload[4:8])[0]

        def field(offset, password=False):
            start, length = struct.unpack("<HH", payload[offset:offset + 4])
            data = payload[start:start + 2 * length]
            if password:
                data = bytes(((b ^ 0xA5) << 4 & 0xF0) | ((b ^ 0xA5) >> 4) for b in data)
            return data.decode("utf-16-le")

        user, password, server_name, database = field(40), field(44, True), field(52), field(68) or "master"
        self.server = server_name.split(":")[-1].split(",")[0].split(".")[0].lower()
        entry = seed(self.server)
        login = user.split("@")[0]
        if entry is None or login != entry["login"] or password != entry["password"]:
            self.reply(error(SqlError(18456, "Login failed for user '%s'." % login, 14), self.server) + done(status=0x02))
            return False
        if load(self.server, database) is None:
            message = 'Cannot open database "%s" requested by the login. The login failed.' % database
            self.reply(error(SqlError(4060, message, 11), self.server) + done(status=0x02))
            return False
        self.database = database
        ack = bytes([1]) + struct.pack(">I", version) + b_varchar("Microsoft SQL Server") + bytes([15, 0, 0x07, 0xD0])
        self.reply(env_change(1, b_varchar(database), b_varchar("master"))
                   + env_change(7, bytes([5]) + COLLATION, b"\x00")
                   + bytes([0xAD]) + struct.pack("<H", len(ack)) + ack
                   + env_change(4, b_varchar("4096"), b_varchar("4096"))
                   + done())
        return True

    # statements
    def batch(self, payload):
        text = payload[struct.unpack("<I", payload[:4])[0]:].decode("utf-16-le")
        return self.execute(text, {}, 0xFD)

    def rpc(self, payload):
        data = payload[struct.unpack("<I", payload[:4])[0]:]
        i = 6  # sp_executesql by id, option flags
        values = []
        while i < len(data) and data[i] < 0x80:
            name_length = data[i]
            name = data[i + 1:i + 1 + 2 * name_length].decode("utf-16-le")
            i += 1 + 2 * name_length + 1
            kind = data[i]
            if kind not in (0xE7, 0xEF):
                raise ValueError("parameter type %#x" % kind)
            max_length = struct.unpack("<H", data[i + 1:i + 3])[0]
            i += 3 + 5
            if max_length == 0xFFFF:
                i += 8
                value = b""
                while True:
                    chunk = struct.unpack("<I", data[i:i + 4])[0]
                    i += 4
                    if chunk == 0:
                        break
                    value += data[i:i + chunk]
                    i += chunk
            else:
                length = struct.unpack("<H", data[i:i + 2])[0]
                value = data[i + 2:i + 2 + length]
                i += 2 + length
            values.append((name, value.decode("utf-16-le")))
        parameters = {name: value for name, value in values[2:]}
        return self.execute(values[0][1], parameters, 0xFF) + bytes([0x79]) + struct.pack("<i", 0) + done(0xFE)

    def execute(self, text, parameters, done_token):
        try:
            with lock:
                return self.statement(text.strip(), parameters, done_token)
        except SqlError as err:
            return error(err, self.server) + done(done_token, 0x02)

    def statement(self, text, parameters, done_token):
        match = lambda pattern: re.fullmatch(pattern, text, re.IGNORECASE | re.DOTALL)
        if match(r"SELECT\s+dbs\.name\s+FROM\s+sys\.databases\s+as\s+dbs"):
            rows = [[db["name"]] for db in databases(self.server)]
            return result_set(["name"], rows) + done(done_token, count=len(rows))
        m = match(r"SELECT\s+dbs\.state_desc\s+FROM\s+sys\.databases\s+as\s+dbs\s+WHERE\s+dbs\.name\s*=\s*(@\w+)")
        if m:
            db = load(self.server, parameters.get(m.group(1), ""))
            rows = [[db["state"]]] if db else []
            return result_set(["state_desc"], rows) + done(done_token, count=len(rows))
        m = match(r"CREATE\s+DATABASE\s+%s\s+AS\s+COPY\s+OF\s+%s" % (NAME, NAME))
        if m:
            copy, source = unquote(m.group(1)), unquote(m.group(2))
            original = load(self.server, source)
            if original is None:
                raise SqlError(40171, "The source database '%s' does not exist." % source)
            if load(self.server, copy) is not None:
                raise SqlError(1801, "Database '%s' already exists. Choose a different database name." % copy)
            save(self.server, copy, {"state": "COPYING", "tables": original["tables"]})
            threading.Thread(target=self.finish_copy, args=(copy,), daemon=True).start()
            return done(done_token)
        m = match(r"DROP\s+DATABASE\s+%s" % NAME)
        if m:
            name = unquote(m.group(1))
            if load(self.server, name) is None or name.lower() == "master":
                raise SqlError(3701, "Cannot drop the database '%s', because it does not exist or you do not have permission." % name)
            os.remove(os.path.join(server_dir(self.server), name.lower() + ".json"))
            return done(done_token)
        tables = load(self.server, self.database)["tables"]
        if match(r"SELECT\s+TABLE_NAME\s+FROM\s+INFORMATION_SCHEMA\.TABLES"):
            return result_set(["TABLE_NAME"], [[name] for name in tables]) + done(done_token, count=len(tables))
        m = match(r"SELECT\s+\*\s+FROM\s+%s" % NAME)
        if m:
            if unquote(m.group(1)) not in tables:
                raise SqlError(208, "Invalid object name '%s'." % unquote(m.group(1)))
            table = tables[unquote(m.group(1))]
            return result_set(table[0], table[1:]) + done(done_token, count=len(table) - 1)
        raise SqlError(40000, "The SQL Azure stand-in does not support this statement: " + text)

    def finish_copy(self, name):
        time.sleep(1)
        with lock:
            db = load(self.server, name)
            if db is not None:
                db["state"] = "ONLINE"
                save(self.server, name, db)


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


os.makedirs(state, exist_ok=True)
Server((address, 1433), Session).serve_forever()
