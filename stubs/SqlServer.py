# Stand-in for SQL Server on localhost:1433: enough TDS for SqlClient to log in unencrypted and run parameterised
# queries on in-memory SQLite, filled from the scripts named. Start: python3 stubs/SqlServer.py SCRIPT.sql ...
import socketserver, sqlite3, struct, sys

db = sqlite3.connect(':memory:', check_same_thread=False)
for script in sys.argv[1:]:
    db.executescript(open(script).read())
COLLATION = '0904d00034'
REPLIES = {0x12: bytes.fromhex('00000b00060100110001ff' '100000000000' '02'),  # PRELOGIN: VERSION, no ENCRYPTION
           0x10: bytes.fromhex('ad0a0001740000040000000000' 'e308000705' + COLLATION + '00' 'fd' + '00' * 12)}


def ucs2(value):
    return str(value).encode('utf-16-le')


class Tds(socketserver.StreamRequestHandler):
    def handle(self):
        data = b''
        while head := self.rfile.read(8):
            data += self.rfile.read(int.from_bytes(head[2:4], 'big') - 8)
            if head[1] & 1:  # end of message
                out = REPLIES.get(head[0]) or self.rpc(data)
                self.wfile.write(struct.pack('>BBHI', 4, 1, len(out) + 8, 0) + out)
                data = b''

    def rpc(self, data):  # sp_executesql: statement, declarations, then the named values
        i, args = int.from_bytes(data[:4], 'little') + 6, []
        while i < len(data):
            name, i = data[i + 3:i + 1 + data[i] * 2].decode('utf-16-le'), i + 1 + data[i] * 2  # without its '@'
            size = int.from_bytes(data[i + 9:i + 11], 'little')
            args.append((name, None if size == 65535 else data[i + 11:i + 11 + size].decode('utf-16-le')))
            i += 11 + size % 65535
        cursor = db.execute(args[0][1], dict(args[2:]))
        rows, columns = cursor.fetchall(), cursor.description or []
        out = b'\x81' + struct.pack('<H', len(columns)) if columns else b''
        for column in columns:
            out += bytes(6) + bytes.fromhex('e7401f' + COLLATION) + bytes([len(column[0])]) + ucs2(column[0])
        for row in rows:
            out += b'\xd1' + b''.join(b'\xff\xff' if v is None else struct.pack('<H', len(ucs2(v))) + ucs2(v) for v in row)
        return out + b'\xfd\x10' + bytes(3) + struct.pack('<Q', len(rows))


socketserver.ThreadingTCPServer.allow_reuse_address = True
socketserver.ThreadingTCPServer(('localhost', 1433), Tds).serve_forever()
