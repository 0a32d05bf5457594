/* Stand-in for Windows Installer's msi.dll off Windows: MsiGetFileVersionA reads the file's
   VS_FIXEDFILEINFO and writes "major.minor.build.private"; 2: no file, 1006: no version. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

uint32_t MsiGetFileVersionA(const char *path, char *version, uint32_t *versionLength, char *language, uint32_t *languageLength)
{
    FILE *file = fopen(path, "rb");
    if (!file) return 2;
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    rewind(file);
    unsigned char *data = malloc(size + 1);
    size = fread(data, 1, size, file);
    fclose(file);
    uint32_t result = 1006, field[4];
    /* signature, structure version 1.0, file version high and low */
    for (long i = 0; i + 16 <= size && result == 1006; i += 4) {
        memcpy(field, data + i, sizeof field);
        if (field[0] != 0xFEEF04BD || field[1] != 0x10000) continue;
        int length = snprintf(version, *versionLength, "%u.%u.%u.%u", field[2] >> 16, field[2] & 0xFFFF, field[3] >> 16, field[3] & 0xFFFF);
        result = (uint32_t)length < *versionLength ? 0 : 234;
        *versionLength = length;
    }
    free(data);
    return result;
}
