/*
 * Stand-in for a Pocket PC and its rapi.dll: no device can be had here. This is not RAPI; it is a
 * small C library, built with gcc into librapi.so, that Mono loads in rapi.dll's place, with only
 * the calls that CoreSync makes, under RAPI's own signatures and codes.
 *
 * The device is the plain text file named by the environment variable RAPI_STORE. Nothing is kept
 * between calls: each call reads the file, and a write or delete writes it back. One record a line,
 * tab-separated: the database name, the record's OID (decimal), then one ID:type:value per property
 * (ID the property ID, type the CEVT code, value UTF-8 text for strings, decimal otherwise; a
 * FILETIME is 100-ns ticks since 1601-01-01 UTC). Records keep file order.
 */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define E_FAIL ((int32_t)0x80004005)
#define CEDB_SEEK_CEOID 1
#define CEDB_SEEK_BEGINNING 2
#define CEVT_I2 2
#define CEVT_I4 3
#define CEVT_R8 5
#define CEVT_BOOL 11
#define CEVT_UI2 18
#define CEVT_UI4 19
#define CEVT_LPWSTR 31
#define CEVT_FILETIME 64

typedef uint16_t WCHAR;

typedef struct {
	uint32_t propid; /* ID << 16 | type */
	uint16_t wLenData;
	uint16_t wFlags;
	union {
		int16_t iVal;
		uint16_t uiVal;
		int32_t lVal;
		uint32_t ulVal;
		int32_t boolVal;
		double dblVal;
		int64_t filetime;
		WCHAR *lpwstr;
	} val;
} CEPROPVAL;

/* An open database: its name and the OID of its current record. */
typedef struct {
	char *name;
	uint32_t current;
} DB;

typedef struct {
	unsigned id, type;
	char *value;
} PROP;

typedef struct {
	char *name;
	uint32_t oid;
	int count;
	PROP *props;
} REC;

typedef struct {
	int count;
	REC *recs;
} STORE;

/* UTF-16 to a new UTF-8 string; NULL gives "". */
static char *to_utf8(const WCHAR *w)
{
	size_t n = 0, i;
	char *s, *p;
	for (i = 0; w != NULL && w[i]; i++)
		n += 4;
	p = s = malloc(n + 1);
	for (i = 0; w != NULL && w[i]; i++) {
		uint32_t c = w[i];
		if (c >= 0xD800 && c < 0xDC00 && w[i + 1] >= 0xDC00 && w[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (w[++i] - 0xDC00);
		if (c < 0x80) {
			*p++ = (char)c;
		} else if (c < 0x800) {
			*p++ = (char)(0xC0 | c >> 6);
			*p++ = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			*p++ = (char)(0xE0 | c >> 12);
			*p++ = (char)(0x80 | (c >> 6 & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		} else {
			*p++ = (char)(0xF0 | c >> 18);
			*p++ = (char)(0x80 | (c >> 12 & 0x3F));
			*p++ = (char)(0x80 | (c >> 6 & 0x3F));
			*p++ = (char)(0x80 | (c & 0x3F));
		}
	}
	*p = 0;
	return s;
}

/* UTF-8 to zero-terminated UTF-16 in out (when not NULL); returns the units written, the zero
 * left out. */
static size_t to_wide(const char *s, WCHAR *out)
{
	const unsigned char *p = (const unsigned char *)s;
	size_t n = 0;
	while (*p) {
		uint32_t c = *p++;
		int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (more)
			c &= 0x3F >> more;
		for (; more > 0 && (*p & 0xC0) == 0x80; more--)
			c = c << 6 | (*p++ & 0x3F);
		if (c >= 0x10000) {
			if (out) {
				out[n] = (WCHAR)(0xD800 + ((c - 0x10000) >> 10));
				out[n + 1] = (WCHAR)(0xDC00 + ((c - 0x10000) & 0x3FF));
			}
			n += 2;
		} else {
			if (out)
				out[n] = (WCHAR)c;
			n++;
		}
	}
	if (out)
		out[n] = 0;
	return n;
}

/* Sets the property of that ID, or adds it at the end. */
static void set_prop(REC *r, unsigned id, unsigned type, const char *value)
{
	int i;
	for (i = 0; i < r->count && r->props[i].id != id; i++)
		;
	if (i == r->count) {
		r->props = realloc(r->props, (r->count + 1) * sizeof(PROP));
		r->count++;
	} else {
		free(r->props[i].value);
	}
	r->props[i].id = id;
	r->props[i].type = type;
	r->props[i].value = strdup(value);
}

static REC *add_rec(STORE *s, const char *name, uint32_t oid)
{
	REC *r;
	s->recs = realloc(s->recs, (s->count + 1) * sizeof(REC));
	r = &s->recs[s->count++];
	r->name = strdup(name);
	r->oid = oid;
	r->count = 0;
	r->props = NULL;
	return r;
}

static void free_store(STORE *s)
{
	int i, k;
	for (i = 0; i < s->count; i++) {
		for (k = 0; k < s->recs[i].count; k++)
			free(s->recs[i].props[k].value);
		free(s->recs[i].props);
		free(s->recs[i].name);
	}
	free(s->recs);
}

/* Reads the store; 0 when RAPI_STORE is not set. A file not yet written is an empty store. */
static int load_store(STORE *s)
{
	const char *path = getenv("RAPI_STORE");
	char *line = NULL, *rest, *field;
	size_t cap = 0;
	ssize_t len;
	FILE *f;
	s->count = 0;
	s->recs = NULL;
	if (path == NULL)
		return 0;
	f = fopen(path, "r");
	if (f == NULL)
		return 1;
	while ((len = getline(&line, &cap, f)) != -1) {
		REC *r;
		while (len > 0 && (line[len - 1] == '\n' || line[len - 1] == '\r'))
			line[--len] = 0;
		if (len == 0)
			continue;
		rest = line;
		field = strsep(&rest, "\t");
		r = add_rec(s, field, 0);
		field = strsep(&rest, "\t");
		r->oid = field ? (uint32_t)strtoul(field, NULL, 10) : 0;
		while ((field = strsep(&rest, "\t")) != NULL) {
			char *id = strsep(&field, ":"), *type = strsep(&field, ":");
			if (type != NULL)
				set_prop(r, (unsigned)atoi(id), (unsigned)atoi(type), field ? field : "");
		}
	}
	free(line);
	fclose(f);
	return 1;
}

static int save_store(STORE *s)
{
	FILE *f = fopen(getenv("RAPI_STORE"), "w");
	int i, k;
	if (f == NULL)
		return 0;
	for (i = 0; i < s->count; i++) {
		fprintf(f, "%s\t%u", s->recs[i].name, s->recs[i].oid);
		for (k = 0; k < s->recs[i].count; k++)
			fprintf(f, "\t%u:%u:%s", s->recs[i].props[k].id, s->recs[i].props[k].type,
				s->recs[i].props[k].value);
		fputc('\n', f);
	}
	return fclose(f) == 0;
}

static int find_rec(STORE *s, const char *name, uint32_t oid)
{
	int i;
	for (i = 0; i < s->count; i++)
		if (s->recs[i].oid == oid && strcmp(s->recs[i].name, name) == 0)
			return i;
	return -1;
}

/* The value of a property as the store writes it. */
static char *value_text(const CEPROPVAL *p)
{
	char num[32];
	switch (p->propid & 0xFFFF) {
	case CEVT_I2:
		snprintf(num, sizeof num, "%d", p->val.iVal);
		break;
	case CEVT_R8:
		snprintf(num, sizeof num, "%.17g", p->val.dblVal);
		break;
	case CEVT_BOOL:
		snprintf(num, sizeof num, "%d", p->val.boolVal != 0);
		break;
	case CEVT_UI2:
		snprintf(num, sizeof num, "%u", p->val.uiVal);
		break;
	case CEVT_UI4:
		snprintf(num, sizeof num, "%u", p->val.ulVal);
		break;
	case CEVT_LPWSTR:
		return to_utf8(p->val.lpwstr);
	case CEVT_FILETIME:
		snprintf(num, sizeof num, "%lld", (long long)p->val.filetime);
		break;
	default:
		snprintf(num, sizeof num, "%d", p->val.lVal);
	}
	return strdup(num);
}

/* Fills a CEPROPVAL from the store's text; a string goes to *text, which moves past it. */
static void set_value(CEPROPVAL *p, const PROP *prop, WCHAR **text)
{
	p->propid = prop->id << 16 | prop->type;
	p->wLenData = 0;
	p->wFlags = 0;
	p->val.filetime = 0;
	switch (prop->type) {
	case CEVT_I2:
		p->val.iVal = (int16_t)strtol(prop->value, NULL, 10);
		break;
	case CEVT_R8:
		p->val.dblVal = strtod(prop->value, NULL);
		break;
	case CEVT_BOOL:
		p->val.boolVal = atoi(prop->value) != 0;
		break;
	case CEVT_UI2:
		p->val.uiVal = (uint16_t)strtoul(prop->value, NULL, 10);
		break;
	case CEVT_UI4:
		p->val.ulVal = (uint32_t)strtoul(prop->value, NULL, 10);
		break;
	case CEVT_LPWSTR:
		p->val.lpwstr = *text;
		*text += to_wide(prop->value, *text) + 1;
		break;
	case CEVT_FILETIME:
		p->val.filetime = strtoll(prop->value, NULL, 10);
		break;
	default:
		p->val.lVal = (int32_t)strtol(prop->value, NULL, 10);
	}
}

int32_t CeRapiInit(void)
{
	return getenv("RAPI_STORE") != NULL ? 0 : E_FAIL;
}

int32_t CeRapiUninit(void)
{
	return 0;
}

int32_t CeRapiFreeBuffer(void *buffer)
{
	free(buffer);
	return 0;
}

/* Any name opens; the database's OID is a hash of its name. */
void *CeOpenDatabase(uint32_t *poid, const WCHAR *name, uint32_t sort, uint32_t flags, void *notify)
{
	DB *db = malloc(sizeof(DB));
	const unsigned char *p;
	uint32_t hash = 2166136261u;
	db->name = to_utf8(name);
	db->current = 0;
	for (p = (const unsigned char *)db->name; *p; p++)
		hash = (hash ^ *p) * 16777619u;
	*poid = hash | 1;
	return db;
}

uint32_t CeSeekDatabase(void *handle, uint32_t type, uint32_t value, uint32_t *index)
{
	DB *db = handle;
	STORE s;
	uint32_t k = 0, oid = 0;
	int i;
	if (load_store(&s)) {
		for (i = 0; i < s.count && oid == 0; i++) {
			if (strcmp(s.recs[i].name, db->name) != 0)
				continue;
			if ((type == CEDB_SEEK_CEOID && s.recs[i].oid == value) ||
			    (type == CEDB_SEEK_BEGINNING && k == value))
				oid = s.recs[i].oid;
			else
				k++;
		}
		free_store(&s);
	}
	db->current = oid;
	if (oid != 0 && index != NULL)
		*index = k;
	return oid;
}

/* Reads all properties of the current record into one buffer: the CEPROPVALs, then their
 * strings. */
uint32_t CeReadRecordProps(void *handle, uint32_t flags, uint16_t *cProps, uint32_t *ids,
			   uint8_t **buffer, uint32_t *cbBuffer)
{
	DB *db = handle;
	STORE s;
	uint32_t oid = 0;
	int i;
	if (load_store(&s) && (i = find_rec(&s, db->name, db->current)) >= 0) {
		REC *r = &s.recs[i];
		size_t size = r->count * sizeof(CEPROPVAL);
		CEPROPVAL *props;
		WCHAR *text;
		for (i = 0; i < r->count; i++)
			if (r->props[i].type == CEVT_LPWSTR)
				size += (to_wide(r->props[i].value, NULL) + 1) * sizeof(WCHAR);
		props = realloc(*buffer, size);
		text = (WCHAR *)(props + r->count);
		for (i = 0; i < r->count; i++)
			set_value(&props[i], &r->props[i], &text);
		*buffer = (uint8_t *)props;
		*cbBuffer = (uint32_t)size;
		*cProps = (uint16_t)r->count;
		oid = r->oid;
	}
	free_store(&s);
	return oid;
}

/* oid 0 appends a new record under a new OID; otherwise sets the given properties on that
 * record and keeps its others. */
uint32_t CeWriteRecordProps(void *handle, uint32_t oid, uint16_t cProps, const CEPROPVAL *props)
{
	DB *db = handle;
	STORE s;
	REC *r = NULL;
	uint32_t ret = 0;
	int i;
	if (load_store(&s)) {
		if (oid == 0) {
			uint32_t last = 0;
			for (i = 0; i < s.count; i++)
				if (s.recs[i].oid > last)
					last = s.recs[i].oid;
			r = add_rec(&s, db->name, last + 1);
		} else if ((i = find_rec(&s, db->name, oid)) >= 0) {
			r = &s.recs[i];
		}
		if (r != NULL) {
			for (i = 0; i < cProps; i++) {
				char *value = value_text(&props[i]);
				set_prop(r, props[i].propid >> 16, props[i].propid & 0xFFFF, value);
				free(value);
			}
			if (save_store(&s))
				ret = r->oid;
		}
	}
	free_store(&s);
	return ret;
}

int32_t CeDeleteRecord(void *handle, uint32_t oid)
{
	DB *db = handle;
	STORE s;
	int i, ok = 0;
	if (load_store(&s) && (i = find_rec(&s, db->name, oid)) >= 0) {
		REC gone = s.recs[i];
		memmove(&s.recs[i], &s.recs[i + 1], (s.count - i - 1) * sizeof(REC));
		s.recs[s.count - 1] = gone;
		s.count--; /* written without the record, which now stands last */
		ok = save_store(&s);
		s.count++; /* and freed with the others */
	}
	free_store(&s);
	return ok;
}

int32_t CeCloseHandle(void *handle)
{
	DB *db = handle;
	if (db == NULL)
		return 0;
	free(db->name);
	free(db);
	return 1;
}
