/*
 * Stand-in for Midlib.dll, the native device library that reads the PC's identity from its
 * firmware; built as libMidlib.so and libmidlib.so, the names Mono looks for. It is not the
 * device: the device's values live in the key=value text file named by the environment variable
 * MIDLIB_DEVICE (keys PSN, UUID, PCNAME, PRODUCTVERSION, PNLIST), read at each call.
 * Only the entry points that src/MidlibWrapper.cs calls are here.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define PARAM_SIZE 40 /* STRINGPARAM in src/Nsp.cs: one 40-byte string */

/* Copies the value of key from the device file into param, cut to 39 bytes; 1 when found. */
static int read_value(const char *key, char *param)
{
	const char *path = getenv("MIDLIB_DEVICE");
	size_t keylen = strlen(key);
	char line[1024];
	int found = 0;
	FILE *file;

	param[0] = '\0';
	if (path == NULL || (file = fopen(path, "r")) == NULL)
		return 0;
	while (!found && fgets(line, sizeof line, file) != NULL) {
		if (strncmp(line, key, keylen) == 0 && line[keylen] == '=') {
			line[strcspn(line, "\r\n")] = '\0';
			snprintf(param, PARAM_SIZE, "%s", line + keylen + 1);
			found = 1;
		}
	}
	fclose(file);
	return found;
}

int MID_GetPSN(char *param) { return read_value("PSN", param); }
int MID_GetUUID(char *param) { return read_value("UUID", param); }
int MID_GetPCName(char *param) { return read_value("PCNAME", param); }
int MID_GetProductVersion(char *param) { return read_value("PRODUCTVERSION", param); }
int MID_GetPNList(char *param) { return read_value("PNLIST", param); }

/* Writes the PSN line into the device file, keeping its other lines; 0 when it can't write. */
int MID_SetPSN(const char *psn)
{
	const char *path = getenv("MIDLIB_DEVICE");
	char line[1024];
	char *others = NULL;
	size_t size = 0;
	FILE *kept, *file;

	if (path == NULL || (kept = open_memstream(&others, &size)) == NULL)
		return 0;
	if ((file = fopen(path, "r")) != NULL) {
		while (fgets(line, sizeof line, file) != NULL)
			if (strncmp(line, "PSN=", 4) != 0)
				fputs(line, kept);
		fclose(file);
	}
	fclose(kept);
	if ((file = fopen(path, "w")) == NULL) {
		free(others);
		return 0;
	}
	fprintf(file, "PSN=%.*s\n%s", PARAM_SIZE, psn, others);
	free(others);
	return fclose(file) == 0;
}
