/* Stand-in for the ID card reader and its driver library (termb.dll), not the real driver.
 * A card on the reader is the folder named by TERMB_CARD: wz.txt holds nine GB2312 lines (name,
 * sex, nation, birthday yyyy-MM-dd, address, ID number, authority, valid from, valid to) and
 * zp.bmp the photo, which a read copies to IDReader/IdHuaShi/ZP.bmp beside this library. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

static int open_port;
static char lines[9][256];

static FILE *card_file(const char *name, const char *mode)
{
    const char *card = getenv("TERMB_CARD");
    char path[PATH_MAX];
    if (!card) return NULL;
    snprintf(path, sizeof path, "%s/%s", card, name);
    return fopen(path, mode);
}

int CVR_InitComm(int port)
{
    open_port = port >= 1001 && port <= 1016;
    return open_port ? 1 : 2;
}

int CVR_Authenticate(void)
{
    FILE *f;
    if (!open_port) return 0;
    if (!(f = card_file("wz.txt", "r"))) return 2;
    fclose(f);
    return 1;
}

int CVR_Read_Content(int active)
{
    FILE *in, *out;
    Dl_info info;
    char dir[PATH_MAX], path[PATH_MAX], buf[4096];
    size_t n;
    int i;
    (void)active;
    if (!(in = card_file("wz.txt", "r"))) return 0;
    for (i = 0; i < 9 && fgets(lines[i], sizeof lines[i], in); i++)
        lines[i][strcspn(lines[i], "\r\n")] = 0;
    fclose(in);
    if (i < 9 || !(in = card_file("zp.bmp", "rb"))) return 0;
    dladdr((void *)CVR_Read_Content, &info);
    snprintf(dir, sizeof dir, "%s", info.dli_fname);
    snprintf(path, sizeof path, "%s/IDReader", dirname(dir));
    mkdir(path, 0755);
    strcat(path, "/IdHuaShi");
    mkdir(path, 0755);
    strcat(path, "/ZP.bmp");
    if (!(out = fopen(path, "wb"))) { fclose(in); return 0; }
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) fwrite(buf, 1, n, out);
    fclose(in);
    fclose(out);
    return 1;
}

int CVR_CloseComm(void)
{
    open_port = 0;
    return 1;
}

static int get_line(int line, unsigned char *buffer, int *length)
{
    int n = (int)strlen(lines[line]);
    if (n > *length) n = *length;
    memcpy(buffer, lines[line], n);
    *length = n;
    return 1;
}

int GetPeopleName(unsigned char *b, int *l) { return get_line(0, b, l); }
int GetPeopleSex(unsigned char *b, int *l) { return get_line(1, b, l); }
int GetPeopleNation(unsigned char *b, int *l) { return get_line(2, b, l); }
int GetPeopleBirthday(unsigned char *b, int *l) { return get_line(3, b, l); }
int GetPeopleAddress(unsigned char *b, int *l) { return get_line(4, b, l); }
int GetPeopleIDCode(unsigned char *b, int *l) { return get_line(5, b, l); }
int GetDepartment(unsigned char *b, int *l) { return get_line(6, b, l); }
int GetStartDate(unsigned char *b, int *l) { return get_line(7, b, l); }
int GetEndDate(unsigned char *b, int *l) { return get_line(8, b, l); }
