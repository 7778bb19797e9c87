# The README's commands: `make test` builds and runs the tests, `make run` starts the program.

test:
	xvfb-run -a dotnet test tests

run:
	dotnet build src
	mono src/bin/Debug/net48/SensorDriverDemo.exe
