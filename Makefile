# make: sestaví stand-iny ze stubs/ a Agis; make test: testy pod Xvfb; make run MAP=mapa.ppm: Agis nad stand-inem ArcMap
export LD_LIBRARY_PATH := $(CURDIR)/stubs

all: stubs/libuser32.so stubs/ArcMap
	dotnet build src/Agis.csproj

stubs/libuser32.so: stubs/user32.c
	gcc -shared -fPIC -o $@ $< -lX11 -lXtst

stubs/ArcMap: stubs/ArcMap.c
	gcc -o $@ $< -lX11

test: stubs/libuser32.so stubs/ArcMap
	xvfb-run -a -s "-screen 0 1024x768x24" dotnet test tests

run: all
	stubs/ArcMap $(MAP) & sleep 1; mono src/bin/Debug/net48/Agis.exe; kill $$!

.PHONY: all test run
