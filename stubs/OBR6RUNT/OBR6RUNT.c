/*
 * Stand-in for OBR6RUNT.dll / OBR6RUNT64.dll, the native licence runtime that the wrappers
 * WOBR6RUNT and WOBR6RUNT64 (083) call through P/Invoke; the runtime itself is not in the
 * repository. It keeps the settings and the user details it is given, and it refuses every
 * licence: no product is registered here and no licence key or product code is accepted.
 * Built as libOBR6RUNT.so and libOBR6RUNT64.so, the names Mono looks for.
 */
#include <stdio.h>
#include <string.h>

#define ERR_WRONG_LICENCE_CODE   ((int)0x80000033)
#define ERR_INVALID_PRODUCT_CODE ((int)0x80100061)
#define ERR_NOT_REGISTERED       ((int)0x80100216)

#define VALUE_LEN 2048
#define MAX_USERDATA 32

static char appName[256], appCode[128], logFile[VALUE_LEN], path[VALUE_LEN];
static char version[64], pcVersion[64], editions[256], language[64];
static int productID;
static struct { char key[VALUE_LEN]; char value[VALUE_LEN]; } userData[MAX_USERDATA];
static int userDataCount;

static int keep(char *to, size_t size, const char *from)
{
    snprintf(to, size, "%s", from ? from : "");
    return 0;
}

int SetLogfile(const char *s) { return keep(logFile, sizeof logFile, s); }
int SetPath(const char *s) { return keep(path, sizeof path, s); }
int SetVersion(const char *s) { return keep(version, sizeof version, s); }
int SetPCversion(const char *s) { return keep(pcVersion, sizeof pcVersion, s); }
int SetEditions(const char *s) { return keep(editions, sizeof editions, s); }
int SetLanguage(const char *s) { return keep(language, sizeof language, s); }
int SetAppName(const char *s) { return keep(appName, sizeof appName, s); }
int GetAppName(char *s) { return keep(s, sizeof appName, appName); }
int SetAppCode(const char *s) { return keep(appCode, sizeof appCode, s); }
int GetAppCode(char *s) { return keep(s, sizeof appCode, appCode); }
int SetProductID(int id) { productID = id; return 0; }

int GetErrorString(int code, char *s)
{
    const char *text;
    switch (code)
    {
    case ERR_WRONG_LICENCE_CODE: text = "Wrong licence code"; break;
    case ERR_INVALID_PRODUCT_CODE: text = "Invalid product code"; break;
    case ERR_NOT_REGISTERED: text = "Product not registered"; break;
    case 0: text = "OK"; break;
    default: text = "Licence runtime error"; break;
    }
    snprintf(s, 256, "%s (0x%08X)", text, (unsigned)code);
    return 0;
}

int GetUserDataValue(const char *key, char *value)
{
    int i;
    value[0] = 0;
    for (i = 0; i < userDataCount; i++)
        if (strcmp(userData[i].key, key) == 0)
            return keep(value, VALUE_LEN, userData[i].value);
    return 0;
}

int SetUserDataValue(const char *key, const char *value)
{
    int i;
    for (i = 0; i < userDataCount && strcmp(userData[i].key, key) != 0; i++)
        ;
    if (i == MAX_USERDATA)
        return ERR_NOT_REGISTERED;
    if (i == userDataCount)
        keep(userData[userDataCount++].key, VALUE_LEN, key);
    return keep(userData[i].value, VALUE_LEN, value);
}

/* Nothing is registered: no user code, no codes, no unfinished registration. */
int GetUserCode(char *s) { s[0] = 0; return 0; }
int GetUnfinishedRegistration(char *s) { s[0] = 0; return 0; }
int GetProductCode(char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int GetLicenseKey(char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int GetExpiryDate(char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int GetCurrentEdition(int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int HasExpiryData(int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int GetExpiryFlag(int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int GetProductID(const char *pc, int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int CheckLicense(void) { return ERR_NOT_REGISTERED; }
int ValidateRegistration(const char *key) { return ERR_WRONG_LICENCE_CODE; }
int SaveProductCode(const char *pc) { return ERR_NOT_REGISTERED; }
int SendRegistration2Printer(void) { return ERR_NOT_REGISTERED; }
int SendRegistration2Clipboard(void) { return ERR_NOT_REGISTERED; }
int SendRegistrationByEmail(void) { return ERR_NOT_REGISTERED; }
int PreviewRegistration(void) { return ERR_NOT_REGISTERED; }
int Test(int value, char *s) { return ERR_NOT_REGISTERED; }

/* The list of registered applications is empty. */
int AL_GetCount(int *v) { *v = 0; return 0; }
int AL_ProductID(int index, int *id) { *id = 0; return ERR_NOT_REGISTERED; }
int AL_AppName(int id, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int AL_UserCode(int id, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int AL_ExpiryDate(int id, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int AL_VoluntaryReg(int id, int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int AL_ExpiryFlags(int id, int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int AL_IsCurrentEdition(int id, int *v) { *v = 0; return ERR_NOT_REGISTERED; }
int ALVH_GetCount(int id, int *v) { *v = 0; return 0; }
int ALVH_GetVersion(int id, int index, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int ALVH_GetLicenseKey(int id, int index, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int ALVH_GetLicenseKeyEx(int id, const char *ver, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int ALVH_GetProductCode(int id, int index, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
int ALVH_GetProductCodeEx(int id, const char *ver, char *s) { s[0] = 0; return ERR_NOT_REGISTERED; }
