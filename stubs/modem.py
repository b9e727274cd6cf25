# Stand-in for the Telit LE910 modem, not its code: links PORT to a raw pseudo-terminal that
# echoes every byte and answers AT lines as the modem: AT+CMGF=1 selects text mode, where
# AT+CMGS="number" takes the message after it.
import os, pty, sys, tty

master, slave = pty.openpty()
tty.setraw(slave)
port = sys.argv[1]
if os.path.lexists(port):
    os.remove(port)
os.symlink(os.ttyname(slave), port)
print("ready", flush=True)
text, message, count, textmode = b"", False, 0, False
while True:
    data = os.read(master, 1024)
    os.write(master, data)
    for byte in data:
        if message and byte == 26:
            count += 1
            os.write(master, b"\r\n+CMGS: %d\r\n\r\nOK\r\n" % count)
            text, message = b"", False
        elif not message and byte == 13:
            textmode = textmode or text == b"AT+CMGF=1"
            message = textmode and text.startswith(b'AT+CMGS="')
            os.write(master, b"\r\n> " if message else b"\r\nERROR\r\n" if text.startswith(b"AT+CMGS") else b"\r\nOK\r\n")
            text = b""
        else:
            text += bytes([byte])
