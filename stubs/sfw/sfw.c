/*
 * Stand-in for the filter wheel device and its vendor library sfw.dll: no wheel is driven. The
 * wheels are read from the text file named by the environment variable SFW_WHEELS, one a line:
 *     <id>;<description>;<name>=<focus offset>,<name>=<focus offset>,...
 * '#' lines and blank lines are skipped; an id written !<id> is enumerated but not connected.
 * The file is read again at each enumeration and each create. Calls on an unknown handle or
 * index return 0 (failure).
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_WHEELS 32
#define MAX_FILTERS 16
#define MAX_HANDLES 64
#define NO_HANDLE 0xFFFFFFFFFFFFFFFFULL

struct wheel {
	uint32_t id;
	int connected;
	char description[256];
	uint32_t filters;
	char names[MAX_FILTERS][64];
	int32_t offsets[MAX_FILTERS];
};

static struct { uint64_t handle; struct wheel wheel; } handles[MAX_HANDLES];
static uint64_t last_handle = 0;

static int parse_wheel(char *line, struct wheel *w)
{
	char *description, *filters, *filter, *next;

	line[strcspn(line, "\r\n")] = 0;
	if (line[0] == 0 || line[0] == '#' || !(description = strchr(line, ';')))
		return 0;
	*description++ = 0;
	if ((filters = strchr(description, ';')))
		*filters++ = 0;
	memset(w, 0, sizeof *w);
	w->connected = line[0] != '!';
	w->id = (uint32_t)strtoul(line + !w->connected, NULL, 10);
	snprintf(w->description, sizeof w->description, "%s", description);
	for (filter = filters; filter && *filter && w->filters < MAX_FILTERS; filter = next) {
		char *offset = strchr(filter, '=');
		if ((next = strchr(filter, ',')))
			*next++ = 0;
		if (offset)
			*offset++ = 0;
		snprintf(w->names[w->filters], sizeof w->names[0], "%s", filter);
		w->offsets[w->filters++] = offset ? (int32_t)strtol(offset, NULL, 10) : 0;
	}
	return 1;
}

static int read_wheels(struct wheel *wheels)
{
	const char *path = getenv("SFW_WHEELS");
	FILE *file = path ? fopen(path, "r") : NULL;
	char line[1024];
	int count = 0;

	if (!file)
		return 0;
	while (count < MAX_WHEELS && fgets(line, sizeof line, file))
		count += parse_wheel(line, &wheels[count]);
	fclose(file);
	return count;
}

static struct wheel *find_handle(uint64_t handle)
{
	for (int i = 0; i < MAX_HANDLES; i++)
		if (handles[i].handle && handles[i].handle == handle)
			return &handles[i].wheel;
	return NULL;
}

void filtersEnumerate(void (*callback)(uint32_t id))
{
	struct wheel wheels[MAX_WHEELS];
	int count = read_wheels(wheels);

	for (int i = 0; i < count; i++)
		callback(wheels[i].id);
}

uint64_t filtersCreate(uint32_t id)
{
	struct wheel wheels[MAX_WHEELS];
	int count = read_wheels(wheels);

	for (int i = 0; i < count; i++) {
		if (wheels[i].id != id)
			continue;
		for (int slot = 0; slot < MAX_HANDLES; slot++) {
			if (handles[slot].handle)
				continue;
			handles[slot].handle = ++last_handle;
			handles[slot].wheel = wheels[i];
			return last_handle;
		}
	}
	return NO_HANDLE;
}

void filtersInitialize(uint64_t handle)
{
}

void filtersUnInitialize(uint64_t handle)
{
}

void filtersRelease(uint64_t handle)
{
	for (int i = 0; i < MAX_HANDLES; i++)
		if (handles[i].handle == handle)
			handles[i].handle = 0;
}

uint8_t filtersGetBoolean(uint64_t handle, uint32_t index, uint8_t *value)
{
	struct wheel *w = find_handle(handle);

	if (!w || index != 0)	/* gbConnected */
		return 0;
	*value = (uint8_t)w->connected;
	return 1;
}

uint8_t filtersGetInteger(uint64_t handle, uint32_t index, uint32_t *value)
{
	struct wheel *w = find_handle(handle);

	if (!w || index != 5)	/* giFilters */
		return 0;
	*value = w->filters;
	return 1;
}

uint8_t filtersGetString(uint64_t handle, uint32_t index, int32_t length, char *string)
{
	struct wheel *w = find_handle(handle);

	if (!w || index != 0 || length <= 0)	/* gsFWDescription */
		return 0;
	snprintf(string, (size_t)length, "%s", w->description);
	return 1;
}

uint8_t filtersEnumerateFilters(uint64_t handle, uint32_t index, int32_t length, char *string,
		uint32_t *color, int32_t *offset)
{
	struct wheel *w = find_handle(handle);

	if (!w || index >= w->filters || length <= 0)
		return 0;
	snprintf(string, (size_t)length, "%s", w->names[index]);
	*color = 0;
	*offset = w->offsets[index];
	return 1;
}

uint8_t filtersSetFilter(uint64_t handle, uint32_t index)
{
	struct wheel *w = find_handle(handle);

	if (!w || index >= w->filters)
		return 0;
	fprintf(stderr, "sfw: wheel %u at filter %u (%s)\n", w->id, index, w->names[index]);
	return 1;
}

uint8_t filtersReinitFilterWheel(uint64_t handle)
{
	struct wheel *w = find_handle(handle);

	if (!w)
		return 0;
	fprintf(stderr, "sfw: wheel %u re-initialised\n", w->id);
	return 1;
}
