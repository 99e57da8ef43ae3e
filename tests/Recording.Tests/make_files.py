#!/usr/bin/env python3
"""Writes sample recording files for the example commands `load` and `binary` into the folder given:
sdf/ (two .sdf channel files), log.xml (an XML log file), plain.xml (no LogFile), short.sdf (shorter than its header),
b5012.bin (binary file, ID 5012: time, double, float, int16 channels), b5057.bin (online binary file, ID 5057)."""
import os, struct, sys

out = sys.argv[1] if len(sys.argv) > 1 else "."
os.makedirs(os.path.join(out, "sdf"), exist_ok=True)

def sdf(path, name, unit, gain, offset, samples):
    text = "generated\n2024-03-05 10:20:30\nProject\tTest rig\nID\t1\nChannel\t%s\nRange\t10 V\nTime\tAmplitude\ns\t%s\n" % (name, unit)
    head = struct.pack("<cBBcBBBB8sddI4sdddII", b"1", 16, 0, b"\0", 1, 1, 1, 0, b"", offset, gain, len(samples), b"", 0.001, 0.0, 0.0, 0, 0)
    with open(path, "wb") as f:
        f.write(head + text.encode("ascii").ljust(256, b"\0") + struct.pack("<%dH" % len(samples), *samples))

sdf(os.path.join(out, "sdf", "a.sdf"), "Force", "kN", 0.5, -1.0, [0, 2, 4, 6, 8, 10])
sdf(os.path.join(out, "sdf", "b.sdf"), "Strain", "um/m", 0.25, 0.0, [100, 104, 108, 112, 116, 120])
with open(os.path.join(out, "short.sdf"), "wb") as f:
    f.write(b"1" * 40)

def line(t, temp, press):
    s = "<Line><Date_and_Time>2024-03-05T10:00:%02dZ</Date_and_Time>" % t
    if temp is not None:
        s += "<Temp>%s</Temp><Temp_Units>degC</Temp_Units>" % temp
    if press is not None:
        s += "<Press>%s</Press><Press_Units>bar</Press_Units>" % press
    return s + "</Line>\n"

with open(os.path.join(out, "log.xml"), "w") as f:
    f.write('<?xml version="1.0" encoding="utf-8"?>\n<LogFile>\n' + line(0, 21.5, 1.01) + line(2, 22.0, None) + line(5, 22.5, 1.03) + "</LogFile>\n")
with open(os.path.join(out, "plain.xml"), "w") as f:
    f.write('<?xml version="1.0"?>\n<Other>\n<Line><A>1</A></Line>\n</Other>\n')

def s16(text):
    b = text.encode("ascii")
    return struct.pack("<h", len(b)) + b

def ext_header(dt_ms, export_format):
    h = bytearray(148)
    struct.pack_into("<dd", h, 0, 0.0, dt_ms)
    h[140] = export_format
    return bytes(h)

sensor = struct.pack("<h", 1) + b"sensor".ljust(50) + b"TID".ljust(16)
tail = bytes(3) + struct.pack("<h", 0) + s16("") + struct.pack("<i", len(sensor)) + sensor

# ID 5012: (name, unit, export format 0 double / 1 float / 2 int16, values)
chans = [("Time channel 1 - default sample rate", "s", 0, [100.0, 100.01, 100.02, 100.03]),
         ("Force", "N", 0, [1.5, 2.5, 3.5, 4.5]),
         ("Speed", "m/s", 1, [0.25, 0.5, 0.75, 1.0]),
         ("Strain", "um/m", 2, [0, 32767, 16384, 8192])]
def channel_5012(name, unit, fmt, values):
    return (struct.pack("<hi", 1, len(values)) + s16(name) + s16(unit) + s16("") + struct.pack("<hhd", 0, 8, 45356.5)
            + struct.pack("<i", 148) + ext_header(10.0, fmt) + tail)
def data_5012(fmt, values):
    if fmt == 0: return struct.pack("<%dd" % len(values), *values)
    if fmt == 1: return struct.pack("<%df" % len(values), *values)
    return struct.pack("<dd", -10.0, 10.0) + struct.pack("<%dh" % len(values), *values)
def header_5012(offset):
    h = struct.pack("<hi", 5012, offset) + s16("binary sample") + s16("") * 32 + struct.pack("<h", len(chans))
    h += struct.pack("<i", 4) + struct.pack("<i", 0) * len(chans) + struct.pack("<i", 1)
    return h + b"".join(channel_5012(*c) for c in chans)
offset = len(header_5012(0))
with open(os.path.join(out, "b5012.bin"), "wb") as f:
    f.write(header_5012(offset) + b"".join(data_5012(c[2], c[3]) for c in chans))

# ID 5057: online format, blocks of (count, doubles) per channel
online = [("Time channel 1 - default sample rate", "s"), ("Pressure", "bar")]
def header_5057(offset):
    h = struct.pack("<iii", 5057, len(online), offset) + s16("online sample") + s16("") * 32
    for name, unit in online:
        h += struct.pack("<h", 1) + s16(name) + s16(unit) + s16("") + struct.pack("<d", 45356.5)
        h += struct.pack("<i", 148) + ext_header(500.0, 0) + tail
    return h + struct.pack("<h", 0)
offset = len(header_5057(0))
blocks = struct.pack("<i2d", 2, 7.0, 7.5) + struct.pack("<i2d", 2, 1.25, 1.5) + struct.pack("<i1d", 1, 8.0) + struct.pack("<i1d", 1, 1.75)
with open(os.path.join(out, "b5057.bin"), "wb") as f:
    f.write(header_5057(offset) + blocks)
with open(os.path.join(out, "other.bin"), "wb") as f:
    f.write(b"\x00\x01\x02\x03 not a measurement file")
