/* Stand-in for the web player plug-in Engine.WebPlayer.dll, a native browser plug-in for Windows
 * and a host program that can't be had here. It exports the nine functions that the bridge binds,
 * with the signatures of its delegates: cdecl, UTF-16 strings, one-byte bools, States as int.
 * A download reads the local file that the URL names (a path or a file:// URL) into memory; it
 * checks no MD5. The stand-in page holds no functions to call. */
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum States { JustAddedForDownload, Downloading, Downloaded, Error };

typedef struct Item {
	int state;
	uint16_t *errorText;
	unsigned char *data;
	uint32_t size;
} Item;

static size_t Length16(const uint16_t *text)
{
	size_t length = 0;
	while (text[length])
		length++;
	return length;
}

/* The UTF-8 form of a UTF-16 text, for the file name that fopen takes. */
static char *ToUtf8(const uint16_t *text)
{
	size_t length = Length16(text);
	char *result = malloc(length * 3 + 1), *p = result;
	for (size_t i = 0; i < length; i++) {
		uint32_t c = text[i];
		if (c >= 0xD800 && c < 0xDC00 && text[i + 1] >= 0xDC00 && text[i + 1] < 0xE000)
			c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
		if (c < 0x80)
			*p++ = (char)c;
		else if (c < 0x800) {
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
	return result;
}

/* A new UTF-16 text: before, the file name as given, after. */
static uint16_t *ErrorText(const char *before, const uint16_t *fileName, const char *after)
{
	size_t beforeLength = strlen(before), nameLength = Length16(fileName), afterLength = strlen(after);
	uint16_t *text = malloc((beforeLength + nameLength + afterLength + 1) * 2), *p = text;
	for (size_t i = 0; i < beforeLength; i++)
		*p++ = (unsigned char)before[i];
	memcpy(p, fileName, nameLength * 2);
	p += nameLength;
	for (size_t i = 0; i < afterLength; i++)
		*p++ = (unsigned char)after[i];
	*p = 0;
	return text;
}

void *WebPlayer_MemoryAlloc(int size)
{
	return malloc(size);
}

void WebPlayer_MemoryFree(void *pointer)
{
	free(pointer);
}

bool WebPlayer_CallFunction(void *pluginInstance, const uint16_t *methodName, void *arguments, int argumentCount, void *returnValue)
{
	return false;
}

Item *WebPlayer_BeginDownloadFile(void *pluginInstance, const uint16_t *url, const uint16_t *relativeDestinationFileName,
	uint32_t checkFileSize, const uint16_t *checkMD5Hash)
{
	if (!url || !url[0])
		return NULL;

	const char *scheme = "file://";
	size_t schemeLength = 0;
	while (scheme[schemeLength] && url[schemeLength] == (unsigned char)scheme[schemeLength])
		schemeLength++;
	const uint16_t *path = scheme[schemeLength] ? url : url + schemeLength;

	Item *item = calloc(1, sizeof(Item));
	char *fileName = ToUtf8(path);
	FILE *file = fopen(fileName, "rb");
	free(fileName);
	long size = -1;
	if (file && fseek(file, 0, SEEK_END) == 0 && (size = ftell(file)) >= 0) {
		rewind(file);
		item->data = malloc(size ? size : 1);
		if (fread(item->data, 1, size, file) != (size_t)size)
			size = -1;
	}
	if (file)
		fclose(file);

	char after[80];
	if (size < 0)
		item->errorText = ErrorText("Cannot read the file '", path, "'.");
	else if (checkFileSize && checkFileSize != (unsigned long)size) {
		snprintf(after, sizeof(after), "' has %ld bytes, not %u.", size, checkFileSize);
		item->errorText = ErrorText("The file '", path, after);
	}
	if (item->errorText) {
		free(item->data);
		item->data = NULL;
		item->state = Error;
	} else {
		item->size = (uint32_t)size;
		item->state = Downloaded;
	}
	return item;
}

int DownloadFileItem_GetState(Item *item)
{
	return item->state;
}

uint16_t *DownloadFileItem_GetErrorText(Item *item)
{
	static const uint16_t empty[1];
	const uint16_t *text = item->errorText ? item->errorText : empty;
	size_t bytes = (Length16(text) + 1) * 2;
	return memcpy(malloc(bytes), text, bytes);
}

bool DownloadFileItem_GetDownloadedData(Item *item, float readFileTimeout, uint32_t *size, void **data, bool *needFreeData)
{
	*size = item->size;
	*data = item->data;
	*needFreeData = false;
	return item->data != NULL;
}

uint32_t DownloadFileItem_GetDownloadedBytes(Item *item)
{
	return item->size;
}

void DownloadFileItem_DeleteDownloadingBuffer(Item *item)
{
	free(item->data);
	item->data = NULL;
	item->size = 0;
}
