#!/usr/bin/env python3
# Stand-in for the dedicated TCP printers that src/PrintWorker/Printer drives: a VideoJet laser,
# a Hans laser (models Laser and Laser_PrisaTor) and a GXY UV printer, each on a 127.0.0.1 port.
# They mark nothing: each answers as the printer classes expect and writes every message it
# receives, and what it prints, as a line to stdout and to the log file.
#
#   python3 stubs/devices/devices.py --videojet 9101 --hans 9102 --gxy 9103 [--log devices.log]
import argparse
import json
import socket
import socketserver
import sys
import threading

LOCK = threading.Lock()
LOG = None


def record(device, event, text):
    line = "%s %s %s" % (device, event, json.dumps(text, ensure_ascii=False))
    with LOCK:
        print(line, flush=True)
        if LOG:
            with open(LOG, "a", encoding="utf-8") as f:
                f.write(line + "\n")


class Device(socketserver.BaseRequestHandler):
    name = ""

    def handle(self):
        self.state = {}
        while True:
            try:
                data = self.request.recv(65536)
            except OSError:
                return
            if not data:
                return
            text = data.decode("utf-8", "replace")
            record(self.name, "received", text)
            reply = self.answer(text)
            if reply is not None:
                self.request.sendall(reply.encode("utf-8"))


class VideoJet(Device):
    """SetVars;field;value;...\\r\\n is acknowledged with ACK;0000; and the fields are marked."""
    name = "VideoJet"

    def answer(self, text):
        if not text.startswith("SetVars") or not text.endswith("\r\n"):
            return "\u0015;0001;\r\n"
        parts = text[len("SetVars"):-2].split(";")[1:]
        record(self.name, "printed", ", ".join("%s=%s" % (parts[i], parts[i + 1]) for i in range(0, len(parts) - 1, 2)))
        return "\u0006;0000;\r\n"


class Hans(Device):
    """Laser: STX$Initialize_<template>ETX, STX$Data_<v1,v2,...>ETX, STX$MarkStart_ETX.
    Laser_PrisaTor: rows [v1,v2,...] separated by CRLF, answered with the number of rows taken."""
    name = "Hans"

    def answer(self, text):
        if text.startswith("\u0002$Initialize_") and text.endswith("\u0003"):
            self.state["template"] = text[len("\u0002$Initialize_"):-1]
            return "\u0002$Initialize_OK\u0003"
        if text.startswith("\u0002$Data_") and text.endswith("\u0003"):
            if "template" not in self.state:
                return "\u0002$SysNoReady\u0003"
            values = text[len("\u0002$Data_"):-1]
            if values == "":
                return "\u0002$Receive_Error\u0003"
            self.state["data"] = values
            return "\u0002$Receive_OK\u0003"
        if text == "\u0002$MarkStart_\u0003":
            if "data" not in self.state:
                return "\u0002$MarkStart_Error\u0003"
            record(self.name, "printed", "%s: %s" % (self.state["template"], self.state.pop("data")))
            return "\u0002$MarkStart_OK\u0003"
        rows = [r for r in text.split("\r\n") if r]
        if rows and all(r.startswith("[") and r.endswith("]") for r in rows):
            for r in rows:
                record(self.name, "printed", r[1:-1])
            return "OK %d\r\n" % len(rows)
        return "\u0002$Receive_Error\u0003"


class Gxy(Device):
    """JSON commands: KEY 66 clears the buffer, KEY 67 buffers DATA (an object), KEY 83 prints the
    buffer. Answers {"KEY": k, "RS": 0} on success, RS 1 for an unknown KEY, RS 2 when it fails."""
    name = "GXY"

    def answer(self, text):
        buffer = self.state.setdefault("buffer", [])
        try:
            command = json.loads(text)
            key = command["KEY"]
        except (ValueError, TypeError, KeyError):
            return json.dumps({"KEY": 0, "RS": 2})
        if key == 66:
            buffer.clear()
            rs = 0
        elif key == 67:
            rs = 0 if isinstance(command.get("DATA"), dict) else 2
            if rs == 0:
                buffer.append(command["DATA"])
        elif key == 83:
            rs = 0 if buffer else 2
            for data in buffer:
                record(self.name, "printed", json.dumps(data, ensure_ascii=False))
            buffer.clear()
        else:
            rs = 1
        return json.dumps({"KEY": key, "RS": rs})


class Server(socketserver.ThreadingTCPServer):
    allow_reuse_address = True
    daemon_threads = True


def main():
    global LOG
    parser = argparse.ArgumentParser()
    parser.add_argument("--videojet", type=int)
    parser.add_argument("--hans", type=int)
    parser.add_argument("--gxy", type=int)
    parser.add_argument("--log")
    args = parser.parse_args()
    LOG = args.log
    threads = []
    for port, handler in ((args.videojet, VideoJet), (args.hans, Hans), (args.gxy, Gxy)):
        if port:
            server = Server(("127.0.0.1", port), handler)
            threads.append(threading.Thread(target=server.serve_forever, daemon=True))
            threads[-1].start()
            print("%s on 127.0.0.1:%d" % (handler.name, port), flush=True)
    for t in threads:
        t.join()


if __name__ == "__main__":
    main()
