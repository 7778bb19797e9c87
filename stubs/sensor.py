#!/usr/bin/env python3
"""Stand-in for a USB power sensor on its serial-over-USB line.

Opens a pseudo-terminal, links its slave at --port, registers the port in $SERIAL_PORTS_FILE
(DeviceID, a tab, PNPDeviceID) and answers each command line with one line, until stopped.
"""
import argparse
import os
import pty
import tty

parser = argparse.ArgumentParser(description=__doc__)
parser.add_argument('--port', required=True, help='path to link the serial line at')
parser.add_argument('--pid', default='PID_FFCB', help='product ID, as in PID_FFCB')
parser.add_argument('--serial', default='1001', help='serial number')
parser.add_argument('--model', default='PS18', help='model name')
parser.add_argument('--power', type=float, default=-10.0, help='power level in dBm')
parser.add_argument('--status', type=int, default=0, help='status; not 0 marks RDBUF data')
args = parser.parse_args()

master, slave = pty.openpty()
tty.setraw(slave)
os.symlink(os.ttyname(slave), args.port)
with open(os.environ['SERIAL_PORTS_FILE'], 'a') as ports:
    ports.write('%s\tUSB\\VID_0B5B&%s\\%s\n' % (args.port, args.pid, args.serial))

power = '%.2f' % args.power
frequency = 1.0


def answer(command):
    """Returns the sensor's reply to one command line."""
    global frequency
    if command in ('RST', 'START', 'STOP'):
        return 'OK'
    if command == 'IDN?':
        return 'Stand-in,%s,%s,M%s,1.0' % (args.model, args.serial, args.serial)
    if command == 'PWR?':
        return power
    if command.startswith('FREQ '):
        try:
            frequency = float(command[5:])
        except ValueError:
            return 'ERROR'
        return 'OK'
    if command == 'FREQ?':
        return '%g' % frequency
    if command == 'RDBUF':
        return ('e' if args.status else '') + power
    if command == 'STATUS?':
        return str(args.status)
    return 'ERROR'


pending = b''
while True:
    pending += os.read(master, 1024)
    while b'\n' in pending:
        line, pending = pending.split(b'\n', 1)
        reply = answer(line.decode('ascii', 'replace').strip())
        os.write(master, (reply + '\n').encode('ascii'))
