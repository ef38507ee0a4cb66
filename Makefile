# make test: build the winmm stand-in, the program and the tests, and run the tests under Xvfb
# make run: build, then start the alarm clock on the current DISPLAY
EXE = src/bin/Debug/net48/riseandshine.exe
WINMM = stubs/winmm/libwinmm.so

.PHONY: build test run

$(WINMM): stubs/winmm/winmm.c
	gcc -Wall -O2 -shared -fPIC -o $@ $< -lX11 -lsndfile -lpthread

build: $(WINMM)
	dotnet build src/riseandshine.csproj

test: $(WINMM)
	LD_LIBRARY_PATH=$(CURDIR)/stubs/winmm xvfb-run -a dotnet test tests

run: build
	LD_LIBRARY_PATH=$(CURDIR)/stubs/winmm mono $(EXE)
