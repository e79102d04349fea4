ifeq ($(shell dpkg --print-architecture),arm64)
ARCH = armhf
CC32 = arm-linux-gnueabihf-gcc
COMPILER = gcc-arm-linux-gnueabihf libc6-dev-armhf-cross
else
ARCH = i386
CC32 = gcc -m32
COMPILER = gcc-multilib
endif
OUT = build/out
MONO = $(CURDIR)/build/mono
RUN = MONO_CFG_DIR=$(MONO)/etc $(MONO)/usr/bin/mono-sgen

test: build
	$(RUN) $(OUT)/Tests.exe

run: build
	$(RUN) $(OUT)/Example.exe $(ARGS)

build: $(MONO)/usr/bin/mono-sgen
	mkdir -p $(OUT)
	$(CC32) -shared -fPIC -O2 -Wall -o $(OUT)/libartnet.so stubs/artnet.c
	dotnet build tests/Tests.csproj

# Debian's 32-bit Mono runtime, unpacked here, and a 32-bit C compiler.
$(MONO)/usr/bin/mono-sgen:
	dpkg --add-architecture $(ARCH)
	apt-get update
	apt-get install -y --no-install-recommends mono-runtime libmono-system-core4.0-cil libc6:$(ARCH) \
		libgcc-s1:$(ARCH) zlib1g:$(ARCH) libgssapi-krb5-2:$(ARCH) $(COMPILER)
	mkdir -p $(MONO)
	cd $(MONO) && apt-get download mono-runtime-sgen:$(ARCH) mono-runtime-common:$(ARCH) && for deb in *.deb; do dpkg -x $$deb .; done
	sed -i 's|$$mono_libdir|$(MONO)/usr/lib|' $(MONO)/etc/mono/config

.PHONY: test run build
