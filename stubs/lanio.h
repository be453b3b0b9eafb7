/* Shared by the LALANIO stand-in (lalanio.c) and the unit stand-in (unit.c): the unit's TCP port
   and the text lines they exchange, each ending in '\n'.
   library -> unit: "SET <code>" (interval code 0 to 13), "START", "STOP"
   unit -> library: "OK" or "NG" for each command, in order, and "AI <v1> ... <v5>" for each
   reading while started. */
#define LANIO_PORT 28765
#define LANIO_CHANNELS 5
