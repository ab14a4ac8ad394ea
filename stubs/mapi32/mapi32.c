/*
 * Stand-in for mapi32.dll, the Simple MAPI entry of the user's mail program (Outlook etc.), a host
 * program that cannot run here. The project's MAPI wrapper (108 OrderingFormEditor.MAPI) calls
 * MAPISendMail through P/Invoke; this library takes the message as the mail program's new-message
 * window would and, as if the user pressed Send, keeps it in an outbox folder: the folder named by
 * the environment variable MAPI_OUTBOX, else /tmp/MapiOutbox. Each message is a folder of its own
 * holding message.txt (Subject, To, Cc, Bcc and Attachment lines, a blank line, the text) and a copy
 * of each attached file. Built as libmapi32.so, the name Mono looks for.
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define SUCCESS_SUCCESS 0
#define MAPI_E_FAILURE 2
#define MAPI_E_ATTACHMENT_NOT_FOUND 11
#define MAPI_E_ATTACHMENT_OPEN_FAILURE 12
#define MAPI_E_UNKNOWN_RECIPIENT 14

/* Windows' ULONG is 32 bits, its handles and pointers are pointer-sized. */
typedef uint32_t ULONG;

typedef struct
{
    ULONG ulReserved;
    ULONG ulRecipClass; /* MAPI_ORIG 0, MAPI_TO 1, MAPI_CC 2, MAPI_BCC 3 */
    char *lpszName;
    char *lpszAddress;
    ULONG ulEIDSize;
    void *lpEntryID;
} MapiRecipDesc;

typedef struct
{
    ULONG ulReserved;
    ULONG flFlags;
    ULONG nPosition;
    char *lpszPathName;
    char *lpszFileName;
    void *lpFileType;
} MapiFileDesc;

typedef struct
{
    ULONG ulReserved;
    char *lpszSubject;
    char *lpszNoteText;
    char *lpszMessageType;
    char *lpszDateReceived;
    char *lpszConversationID;
    ULONG flFlags;
    MapiRecipDesc *lpOriginator;
    ULONG nRecipCount;
    MapiRecipDesc *lpRecips;
    ULONG nFileCount;
    MapiFileDesc *lpFiles;
} MapiMessage;

static const char *text(const char *s) { return s ? s : ""; }

/* The file name of an attachment: its own name when given, else the last part of its path. */
static const char *fileName(const MapiFileDesc *file)
{
    const char *name = file->lpszFileName && *file->lpszFileName ? file->lpszFileName : text(file->lpszPathName);
    const char *slash;
    while ((slash = strpbrk(name, "/\\")) != NULL)
        name = slash + 1;
    return name;
}

static int copyFile(const char *from, const char *to)
{
    char buffer[65536];
    size_t n;
    int failed = 0;
    FILE *in = fopen(from, "rb"), *out;
    if (!in)
        return -1;
    out = fopen(to, "wb");
    if (!out)
    {
        fclose(in);
        return -1;
    }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0)
        failed |= fwrite(buffer, 1, n, out) != n;
    fclose(in);
    return (fclose(out) != 0 || failed) ? -1 : 0;
}

ULONG MAPISendMail(uintptr_t lhSession, uintptr_t ulUIParam, MapiMessage *message, ULONG flFlags, ULONG ulReserved)
{
    static const char *classes[] = { "From", "To", "Cc", "Bcc" };
    static unsigned counter;
    char folder[4096], path[4096], stamp[32];
    const char *outbox = getenv("MAPI_OUTBOX");
    time_t now = time(NULL);
    ULONG i;
    FILE *out;

    if (message->nRecipCount == 0)
        return MAPI_E_UNKNOWN_RECIPIENT;
    for (i = 0; i < message->nFileCount; i++)
        if (access(text(message->lpFiles[i].lpszPathName), R_OK) != 0)
            return MAPI_E_ATTACHMENT_NOT_FOUND;

    if (!outbox || !*outbox)
        outbox = "/tmp/MapiOutbox";
    strftime(stamp, sizeof stamp, "%Y%m%d-%H%M%S", localtime(&now));
    snprintf(folder, sizeof folder, "%s/%s-%d-%u", outbox, stamp, (int)getpid(), ++counter);
    if ((mkdir(outbox, 0777) != 0 && errno != EEXIST) || mkdir(folder, 0777) != 0)
        return MAPI_E_FAILURE;

    for (i = 0; i < message->nFileCount; i++)
    {
        snprintf(path, sizeof path, "%s/%s", folder, fileName(&message->lpFiles[i]));
        if (copyFile(message->lpFiles[i].lpszPathName, path) != 0)
            return MAPI_E_ATTACHMENT_OPEN_FAILURE;
    }

    snprintf(path, sizeof path, "%s/message.txt", folder);
    out = fopen(path, "w");
    if (!out)
        return MAPI_E_FAILURE;
    fprintf(out, "Subject: %s\n", text(message->lpszSubject));
    for (i = 0; i < message->nRecipCount; i++)
    {
        const MapiRecipDesc *recip = &message->lpRecips[i];
        /* An address is "type:address" (SMTP:ann@example.com); the mail program sends to the address. */
        const char *address = recip->lpszAddress && *recip->lpszAddress ? recip->lpszAddress : text(recip->lpszName);
        const char *colon = strchr(address, ':');
        fprintf(out, "%s: %s\n", classes[recip->ulRecipClass < 4 ? recip->ulRecipClass : 1], colon ? colon + 1 : address);
    }
    for (i = 0; i < message->nFileCount; i++)
        fprintf(out, "Attachment: %s\n", fileName(&message->lpFiles[i]));
    fprintf(out, "\n%s", text(message->lpszNoteText));
    return fclose(out) == 0 ? SUCCESS_SUCCESS : MAPI_E_FAILURE;
}
