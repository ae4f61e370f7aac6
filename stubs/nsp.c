/*
 * Stand-in for Nsp.dll, the native client of the owner-registration server, built as libNsp.so.
 * It plays the server's part too: the one registered owner record of this PC is kept as one line
 * of the key=value&... text that UserDetail.ToString writes, in the file named by the environment
 * variable NSP_STORE, so it lasts between runs; the location the server would find for this PC's
 * address comes from NSP_IPINFO as "province|city|county". Both are read at each call.
 * Only the entry points that the library calls are here; codes are NspOperationResult's.
 */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum {
	SUCCESS = 2147483647,
	OPERATION_FAILURE = -1001,
	SERVER_FAILURE = -1002,
	INVALID_PARAMETERS = -1003,
	CONNECTION_FAILURE = -1004,
	NO_USER_INFO = -1007,
	NOT_LOGIN = -1009,
	NOT_REGISTER = -1016
};

/* The native layouts of src/Nsp.cs. */
typedef struct {
	char RealName[40];
	char Telephone[40];
	char MobilePhone[20];
	char BuyDate[20];
	char Email[80];
	int32_t Sex;
	char Provence[24];
	char City[32];
	char Street[40];
} __attribute__((packed)) USERINFO_EX;

typedef struct {
	char Province[60];
	char City[60];
	char County[60];
} IPINFO;

typedef struct {
	uint16_t Validity;
	uint16_t UserAssigned;
	uint16_t UserApplied;
	uint16_t UserInfoNeeded;
} SNSTATUS_FLAGS; /* the head of SNSTATUS; its string fields follow */

static int url_set;
static int connected;

/* The stored record, malloc'ed, or NULL when none is stored. */
static char *read_record(void)
{
	const char *path = getenv("NSP_STORE");
	char *line = NULL;
	size_t size = 0;
	FILE *file;

	if (path == NULL || (file = fopen(path, "r")) == NULL)
		return NULL;
	if (getline(&line, &size, file) > 0)
		line[strcspn(line, "\r\n")] = '\0';
	fclose(file);
	if (line != NULL && line[0] == '\0') {
		free(line);
		line = NULL;
	}
	return line;
}

static int has_record(void)
{
	char *record = read_record();
	int stored = record != NULL;

	free(record);
	return stored;
}

/* Copies len bytes of src into dst of size bytes, cut at a UTF-8 character's start, NUL ended. */
static void copy_cut(char *dst, size_t size, const char *src, size_t len)
{
	if (len >= size) {
		len = size - 1;
		while (len > 0 && ((unsigned char)src[len] & 0xC0) == 0x80)
			len--;
	}
	memcpy(dst, src, len);
	dst[len] = '\0';
}

/* Copies the value of key in the record into dst, cut to its size; empty when it has none. */
static void get_value(const char *record, const char *key, char *dst, size_t size)
{
	size_t keylen = strlen(key);
	const char *pair = record;

	dst[0] = '\0';
	while (pair != NULL && *pair != '\0') {
		if (strncmp(pair, key, keylen) == 0 && pair[keylen] == '=') {
			pair += keylen + 1;
			copy_cut(dst, size, pair, strcspn(pair, "&"));
			return;
		}
		pair = strchr(pair, '&');
		if (pair != NULL)
			pair++;
	}
}

/* Stores text as the record under the server's rules; must_exist tells an update from a register. */
static int store(const char *text, int must_exist)
{
	const char *path = getenv("NSP_STORE");
	char name[40];
	FILE *file;

	get_value(text, "customername", name, sizeof name);
	if (name[0] == '\0')
		return INVALID_PARAMETERS;
	if (!connected)
		return NOT_LOGIN;
	if (has_record() != must_exist)
		return must_exist ? NOT_REGISTER : OPERATION_FAILURE;
	if (path == NULL || (file = fopen(path, "w")) == NULL)
		return OPERATION_FAILURE;
	fprintf(file, "%s\n", text);
	return fclose(file) == 0 ? SUCCESS : OPERATION_FAILURE;
}

/* Stores the struct's name, phones, email and buy date under the keys that FromString reads. */
static int store_struct(const USERINFO_EX *info, int must_exist)
{
	char text[300];

	snprintf(text, sizeof text, "customername=%.40s&phone=%.40s&mobilephone=%.20s&email=%.80s&purchasedate=%.20s",
		info->RealName, info->Telephone, info->MobilePhone, info->Email, info->BuyDate);
	return store(text, must_exist);
}

int NSP_SetServerURL(const char *url)
{
	if (url == NULL || url[0] == '\0')
		return INVALID_PARAMETERS;
	url_set = 1;
	return SUCCESS;
}

int NSP_Connect(const char *clientType, const char *clientVersion)
{
	(void)clientType;
	(void)clientVersion;
	if (!url_set)
		return CONNECTION_FAILURE;
	connected = 1;
	return SUCCESS;
}

int NSP_Disconnect(void)
{
	connected = 0;
	return SUCCESS;
}

int NSP_Login2(void)
{
	if (!connected)
		return NOT_LOGIN;
	return has_record() ? SUCCESS : NOT_REGISTER;
}

int NSP_CheckMIDStatus(SNSTATUS_FLAGS *status)
{
	status->Validity = 1;
	status->UserAssigned = has_record();
	status->UserApplied = 0;
	status->UserInfoNeeded = 0;
	return SUCCESS;
}

int NSP_RegisterUserEx(const char *text) { return store(text, 0); }
int NSP_UpdateUserInfoEx(const char *text) { return store(text, 1); }
int NSP_RegisterUser2(const USERINFO_EX *info) { return store_struct(info, 0); }
int NSP_UpdateUserInfo(const USERINFO_EX *info) { return store_struct(info, 1); }

/* The record as code page 936 text with a NUL, converted from the UTF-8 that Mono passed in. */
int NSP_GetUserInfoEx(char *buffer, int length)
{
	char *record = read_record();
	char *in = record, *converted, *out;
	size_t inleft, outleft, size;
	iconv_t cd;
	int ret = SUCCESS;

	if (record == NULL)
		return NO_USER_INFO;
	inleft = strlen(record);
	size = outleft = 2 * inleft;
	out = converted = malloc(size + 1);
	cd = iconv_open("CP936", "UTF-8");
	if (converted == NULL || cd == (iconv_t)-1 || iconv(cd, &in, &inleft, &out, &outleft) == (size_t)-1)
		ret = OPERATION_FAILURE;
	else if (size - outleft + 1 > (size_t)length)
		ret = INVALID_PARAMETERS;
	else {
		memcpy(buffer, converted, size - outleft);
		buffer[size - outleft] = '\0';
	}
	if (cd != (iconv_t)-1)
		iconv_close(cd);
	free(converted);
	free(record);
	return ret;
}

int NSP_GetUserInfo(USERINFO_EX *info, int *isDefaultInfo)
{
	char *record = read_record();
	char sex[12];

	if (record == NULL)
		return NO_USER_INFO;
	memset(info, 0, sizeof *info);
	get_value(record, "customername", info->RealName, sizeof info->RealName);
	get_value(record, "phone", info->Telephone, sizeof info->Telephone);
	get_value(record, "mobilephone", info->MobilePhone, sizeof info->MobilePhone);
	get_value(record, "purchasedate", info->BuyDate, sizeof info->BuyDate);
	get_value(record, "email", info->Email, sizeof info->Email);
	get_value(record, "gender", sex, sizeof sex);
	info->Sex = atoi(sex);
	get_value(record, "province", info->Provence, sizeof info->Provence);
	get_value(record, "city", info->City, sizeof info->City);
	get_value(record, "address", info->Street, sizeof info->Street);
	*isDefaultInfo = 0;
	free(record);
	return SUCCESS;
}

int NSP_GetIPInfo(IPINFO *ip)
{
	const char *location = getenv("NSP_IPINFO");
	size_t len;

	if (location == NULL)
		return SERVER_FAILURE;
	len = strcspn(location, "|");
	copy_cut(ip->Province, sizeof ip->Province, location, len);
	location += len + (location[len] == '|');
	len = strcspn(location, "|");
	copy_cut(ip->City, sizeof ip->City, location, len);
	location += len + (location[len] == '|');
	copy_cut(ip->County, sizeof ip->County, location, strlen(location));
	return SUCCESS;
}
