/* Stand-in for Windows Installer's msi.dll off Windows: only MsiGetFileVersionA, which reads the
   file's VS_FIXEDFILEINFO block and writes "major.minor.build.private". */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MORE_DATA 234
#define ERROR_FILE_INVALID 1006

uint32_t MsiGetFileVersionA(const char *path, char *version, uint32_t *versionLength, char *language, uint32_t *languageLength)
{
    FILE *file = fopen(path, "rb");
    if (!file) return ERROR_FILE_NOT_FOUND;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    unsigned char *data = malloc(size > 0 ? size : 1);
    size = data ? (long)fread(data, 1, size, file) : 0;
    fclose(file);
    uint32_t result = ERROR_FILE_INVALID;
    /* VS_FIXEDFILEINFO: signature, struct version 1.0, file version MS, file version LS, ... */
    for (long i = 0; i + 16 <= size; i += 4) {
        uint32_t field[4];
        memcpy(field, data + i, sizeof field);
        if (field[0] != 0xFEEF04BD || field[1] != 0x10000) continue;
        char text[24];
        int length = snprintf(text, sizeof text, "%u.%u.%u.%u", field[2] >> 16, field[2] & 0xFFFF, field[3] >> 16, field[3] & 0xFFFF);
        result = (uint32_t)length < *versionLength ? ERROR_SUCCESS : ERROR_MORE_DATA;
        if (result == ERROR_SUCCESS) strcpy(version, text);
        *versionLength = length;
        break;
    }
    free(data);
    if (languageLength) *languageLength = 0;
    return result;
}
