/*
 * STAND-IN for the vendor's native licensing module, which can't be had here. It is not the
 * vendor's code: it is written from the interop library's DllImports (KeyDiagInterop/src/Module.cs)
 * and built by the build into libflviewer.so, libflser32.so and libFlic.so, the names under which
 * Mono finds flviewer.dll, flser32.dll and Flic.dll.
 *
 * Key files are the stand-in's own text format: one product a line, the product id, then the key's
 * bytes in hex (up to 496, whitespace between bytes allowed); lines that do not start with a number
 * are ignored. The first 34 bytes are the key header that hdrcfg.xml describes.
 *   - the installed key is the file named by the environment variable OBLAFEN_LICENSE_KEY;
 *   - the update key is the file whose path the viewer's Compare writes into
 *     <CommonApplicationData>/Oblafen/Licensing/UpdateFile.txt (under Mono, /usr/share).
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define CCFLIC_OK               0
#define CCFLIC_NO_LIC           4
#define CCFLIC_NO_KEY           5
#define CCFLIC_NO_PRODUCT       6
#define CCFLIC_ERR_LIC_EXPIRED  300

#define MAX_KEY_SIZE            496
/* Expiration Date in the header, as hdrcfg.xml places it: day, month, year less 2000. */
#define EXPIRATION_OFFSET       30
#define UPDATE_FILE_NOTE        "/usr/share/Oblafen/Licensing/UpdateFile.txt"

static int hex_value(int c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return -1;
}

/* A key is expired when its header's expiration date lies before today; day and month 0 mean none. */
static int is_expired(const unsigned char *key, int length)
{
    if (length < EXPIRATION_OFFSET + 3) return 0;
    int day = key[EXPIRATION_OFFSET], month = key[EXPIRATION_OFFSET + 1];
    int year = 2000 + key[EXPIRATION_OFFSET + 2];
    if (day == 0 && month == 0) return 0;

    time_t now = time(NULL);
    struct tm today;
    localtime_r(&now, &today);
    long expires = year * 10000L + month * 100 + day;
    long current = (today.tm_year + 1900) * 10000L + (today.tm_mon + 1) * 100 + today.tm_mday;
    return expires < current;
}

/* Copies the key of productId from the key file into buffer, zero-filling the rest up to size. */
static int read_product_mask(const char *path, int productId, signed char *buffer, int size)
{
    FILE *file = path != NULL && *path != '\0' ? fopen(path, "r") : NULL;
    if (file == NULL) return CCFLIC_NO_KEY;

    char line[8192];
    while (fgets(line, sizeof line, file) != NULL) {
        char *p = line, *end;
        long id = strtol(p, &end, 10);
        if (end == p || id != productId) continue;

        unsigned char key[MAX_KEY_SIZE];
        int length = 0;
        for (p = end; *p != '\0' && length < MAX_KEY_SIZE; ) {
            if (isspace((unsigned char)*p)) { p++; continue; }
            int high = hex_value(p[0]), low = high < 0 ? -1 : hex_value(p[1]);
            if (low < 0) break;
            key[length++] = (unsigned char)(high * 16 + low);
            p += 2;
        }
        fclose(file);

        if (size > 0) {
            memset(buffer, 0, (size_t)size);
            memcpy(buffer, key, (size_t)(length < size ? length : size));
        }
        return is_expired(key, length) ? CCFLIC_ERR_LIC_EXPIRED : CCFLIC_OK;
    }
    fclose(file);
    return CCFLIC_NO_PRODUCT;
}

/* flviewer.dll: the installed key's mask of a product. */
int CCFlicViewerQuickProductGetMask(int productId, signed char *buffer, int size)
{
    return read_product_mask(getenv("OBLAFEN_LICENSE_KEY"), productId, buffer, size);
}

/* flser32.dll: the mask of a product in the update key file that Compare chose. */
int CCFlicSWProductGetMask(int productId, signed char *buffer, int size)
{
    char path[4096];
    FILE *note = fopen(UPDATE_FILE_NOTE, "r");
    if (note == NULL) return CCFLIC_NO_KEY;
    if (fgets(path, sizeof path, note) == NULL) path[0] = '\0';
    fclose(note);
    path[strcspn(path, "\r\n")] = '\0';
    return read_product_mask(path, productId, buffer, size);
}

/* Flic.dll: the licence check. The stand-in holds no licence, so it always refuses. */
int CCFLicVerifyLicense(int productId)
{
    (void)productId;
    return CCFLIC_NO_LIC;
}
