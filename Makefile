# The README's commands: `make test` builds and runs the tests, `make run` starts the program
# with two sensor stand-ins (stubs/) and stops them when it exits.

PRELOAD = LD_PRELOAD=$(CURDIR)/stubs/serialline.so

test: stubs/serialline.so
	xvfb-run -a dotnet test tests -e $(PRELOAD)

run: stubs/serialline.so
	dotnet build src
	d=$$(mktemp -d); export SERIAL_PORTS_FILE=$$d/ports; \
	python3 stubs/sensor.py --port $$d/sensor1 --pid PID_FFCB --serial 1001 --power -12.5 & s1=$$!; \
	python3 stubs/sensor.py --port $$d/sensor2 --pid PID_FF80 --serial 1002 --power 3.25 & s2=$$!; \
	sleep 1; $(PRELOAD) mono src/bin/Debug/net48/SensorDriverDemo.exe; \
	kill $$s1 $$s2; rm -rf $$d

stubs/serialline.so: stubs/serialline.c
	gcc -shared -fPIC -o $@ $< -ldl
