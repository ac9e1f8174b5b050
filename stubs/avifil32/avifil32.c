/*
 * Stand-in for Windows' AVIFile library (avifil32.dll), which Linux does not have.
 * Built into libavifil32.so, where Mono finds it for DllImport("avifil32.dll").
 * It exports the entry points that NativeMethods declares and keeps files in memory:
 * it reads existing AVI and WAV files, keeps the streams, formats and samples written to it,
 * and writes a standard RIFF AVI (avih, a strl a stream, movi, idx1) when a changed file is
 * released. It has no codecs: frames are kept as they are written (handler 0 or 'DIB ').
 * Handles are small positive integers; file names arrive as UTF-16.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define MAKE_AVIERROR(e) ((int)(0x80040000u | (0x4000u + (e))))
#define AVIERR_BADFORMAT MAKE_AVIERROR(102)
#define AVIERR_BADPARAM MAKE_AVIERROR(106)
#define AVIERR_BADHANDLE MAKE_AVIERROR(108)
#define AVIERR_FILEWRITE MAKE_AVIERROR(110)
#define AVIERR_FILEOPEN MAKE_AVIERROR(111)
#define AVIERR_NOCOMPRESSOR ((int)0x80044072u)
#define AVIERR_READONLY MAKE_AVIERROR(114)
#define AVIERR_NODATA MAKE_AVIERROR(115)
#define AVIERR_BUFFERTOOSMALL MAKE_AVIERROR(116)

#define FCC(a, b, c, d) ((uint32_t)(a) | ((uint32_t)(b) << 8) | ((uint32_t)(c) << 16) | ((uint32_t)(d) << 24))
#define OF_WRITE 0x0001
#define OF_READWRITE 0x0002
#define OF_CREATE 0x1000
#define MAX_FILES 256
#define MAX_HANDLES 4096
#define MAX_STREAMS 64

#pragma pack(push, 1)
typedef struct {                /* AVISTREAMINFOW */
    uint32_t fccType, fccHandler, dwFlags, dwCaps;
    uint16_t wPriority, wLanguage;
    uint32_t dwScale, dwRate, dwStart, dwLength, dwInitialFrames, dwSuggestedBufferSize;
    uint32_t dwQuality, dwSampleSize, rcLeft, rcTop, rcRight, rcBottom, dwEditCount, dwFormatChangeCount;
    uint16_t szName[64];
} StreamInfo;
#pragma pack(pop)

typedef struct {
    uint32_t size;
    unsigned char *data;
} Chunk;

typedef struct File File;

typedef struct {
    StreamInfo info;
    unsigned char *format;
    int formatSize;
    Chunk *chunks;
    int count, capacity;
    int64_t bytes;
    unsigned char *frame;       /* the packed DIB last handed out by AVIStreamGetFrame */
    int refs;                   /* its handles, and its file while that is open */
    File *file;
} Stream;

struct File {
    char path[4096];
    int writable, changed;
    Stream *streams[MAX_STREAMS];
    int count;
};

static File *files[MAX_FILES];
static Stream *handles[MAX_HANDLES];

typedef struct {
    unsigned char *data;
    size_t size, capacity;
} Buffer;

static void put(Buffer *b, const void *data, size_t size)
{
    if (b->size + size > b->capacity) {
        b->capacity = (b->size + size) * 2;
        b->data = realloc(b->data, b->capacity);
    }
    memcpy(b->data + b->size, data, size);
    b->size += size;
}

static void put32(Buffer *b, uint32_t v) { put(b, &v, 4); }
static void put16(Buffer *b, uint16_t v) { put(b, &v, 2); }
static void set32(Buffer *b, size_t at, uint32_t v) { memcpy(b->data + at, &v, 4); }
static uint32_t get32(const unsigned char *p) { uint32_t v; memcpy(&v, p, 4); return v; }
static uint16_t get16(const unsigned char *p) { uint16_t v; memcpy(&v, p, 2); return v; }

/* Starts a chunk (or a LIST with its type) and gives the place of its size. */
static size_t begin(Buffer *b, uint32_t id, uint32_t type)
{
    size_t at;
    put32(b, id);
    at = b->size;
    put32(b, 0);
    if (type)
        put32(b, type);
    return at;
}

static void end(Buffer *b, size_t at)
{
    set32(b, at, (uint32_t)(b->size - at - 4));
    if (b->size & 1)
        put(b, "", 1);
}

static void utf16_to_utf8(const uint16_t *s, char *out, size_t room)
{
    size_t n = 0;
    for (; *s && n + 4 < room; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[1] - 0xDC00);
            s++;
        }
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else if (c < 0x10000) {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xF0 | (c >> 18));
            out[n++] = (char)(0x80 | ((c >> 12) & 0x3F));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static Stream *stream_of(intptr_t handle)
{
    return handle > 0 && handle <= MAX_HANDLES ? handles[handle - 1] : NULL;
}

static File *file_of(int handle)
{
    return handle > 0 && handle <= MAX_FILES ? files[handle - 1] : NULL;
}

static intptr_t new_handle(Stream *s)
{
    int i;
    for (i = 0; i < MAX_HANDLES; i++) {
        if (!handles[i]) {
            handles[i] = s;
            s->refs++;
            return i + 1;
        }
    }
    return 0;
}

static void unref(Stream *s)
{
    int i;
    if (--s->refs > 0)
        return;
    for (i = 0; i < s->count; i++)
        free(s->chunks[i].data);
    free(s->chunks);
    free(s->format);
    free(s->frame);
    free(s);
}

static Stream *add_stream(File *f, const StreamInfo *info)
{
    Stream *s;
    if (f->count == MAX_STREAMS)
        return NULL;
    s = calloc(1, sizeof(Stream));
    s->info = *info;
    s->file = f;
    s->refs = 1;
    f->streams[f->count++] = s;
    return s;
}

static void add_chunk(Stream *s, const void *data, uint32_t size)
{
    if (s->count == s->capacity) {
        s->capacity = s->capacity ? s->capacity * 2 : 64;
        s->chunks = realloc(s->chunks, s->capacity * sizeof(Chunk));
    }
    s->chunks[s->count].size = size;
    s->chunks[s->count].data = malloc(size ? size : 1);
    memcpy(s->chunks[s->count].data, data, size);
    s->count++;
    s->bytes += size;
}

static void set_format(Stream *s, const void *format, int size)
{
    free(s->format);
    s->format = malloc(size ? size : 1);
    memcpy(s->format, format, size);
    s->formatSize = size;
}

/* Length in samples: bytes over the sample size, or one sample a chunk (video frames). */
static uint32_t length_of(const Stream *s)
{
    return s->info.dwSampleSize ? (uint32_t)(s->bytes / s->info.dwSampleSize) : (uint32_t)s->count;
}

static uint32_t largest_chunk(const Stream *s)
{
    uint32_t m = 0;
    int i;
    for (i = 0; i < s->count; i++)
        if (s->chunks[i].size > m)
            m = s->chunks[i].size;
    return m;
}

/* ---- reading AVI and WAV files ---- */

static void read_list(File *f, const unsigned char *p, size_t size, int movi)
{
    size_t at = 0;
    while (at + 8 <= size) {
        uint32_t id = get32(p + at), len = get32(p + at + 4);
        const unsigned char *data = p + at + 8;
        if (len > size - at - 8)
            len = (uint32_t)(size - at - 8);
        if (id == FCC('L', 'I', 'S', 'T') && len >= 4) {
            uint32_t type = get32(data);
            if (type == FCC('h', 'd', 'r', 'l') || type == FCC('s', 't', 'r', 'l') || type == FCC('m', 'o', 'v', 'i') || movi)
                read_list(f, data + 4, len - 4, movi || type == FCC('m', 'o', 'v', 'i'));
        } else if (id == FCC('s', 't', 'r', 'h') && len >= 48) {
            StreamInfo info;
            memset(&info, 0, sizeof info);
            info.fccType = get32(data);
            info.fccHandler = get32(data + 4);
            info.dwFlags = get32(data + 8);
            info.wPriority = get16(data + 12);
            info.wLanguage = get16(data + 14);
            info.dwInitialFrames = get32(data + 16);
            info.dwScale = get32(data + 20);
            info.dwRate = get32(data + 24);
            info.dwStart = get32(data + 28);
            info.dwSuggestedBufferSize = get32(data + 36);
            info.dwQuality = get32(data + 40);
            info.dwSampleSize = get32(data + 44);
            if (len >= 56) {
                info.rcLeft = (int16_t)get16(data + 48);
                info.rcTop = (int16_t)get16(data + 50);
                info.rcRight = (int16_t)get16(data + 52);
                info.rcBottom = (int16_t)get16(data + 54);
            }
            add_stream(f, &info);
        } else if (id == FCC('s', 't', 'r', 'f') && f->count > 0) {
            set_format(f->streams[f->count - 1], data, (int)len);
        } else if (movi && data[-8] >= '0' && data[-8] <= '9' && data[-7] >= '0' && data[-7] <= '9') {
            int n = (data[-8] - '0') * 10 + (data[-7] - '0');
            if (n < f->count)
                add_chunk(f->streams[n], data, len);
        }
        at += 8 + (size_t)len + (len & 1);
    }
}

static void read_wave(File *f, const unsigned char *p, size_t size)
{
    size_t at = 0;
    const unsigned char *format = NULL;
    uint32_t formatSize = 0;
    while (at + 8 <= size) {
        uint32_t id = get32(p + at), len = get32(p + at + 4);
        if (len > size - at - 8)
            len = (uint32_t)(size - at - 8);
        if (id == FCC('f', 'm', 't', ' ') && len >= 16) {
            format = p + at + 8;
            formatSize = len;
        } else if (id == FCC('d', 'a', 't', 'a') && format) {
            StreamInfo info;
            Stream *s;
            memset(&info, 0, sizeof info);
            info.fccType = FCC('a', 'u', 'd', 's');
            info.dwScale = get16(format + 12);
            info.dwRate = get32(format + 8);
            info.dwSampleSize = get16(format + 12);
            info.dwSuggestedBufferSize = get32(format + 8);
            info.dwQuality = 0xFFFFFFFF;
            s = add_stream(f, &info);
            set_format(s, format, (int)formatSize);
            add_chunk(s, p + at + 8, len);
        }
        at += 8 + (size_t)len + (len & 1);
    }
}

static int read_file(File *f)
{
    FILE *in = fopen(f->path, "rb");
    unsigned char *p;
    long size;
    if (!in)
        return AVIERR_FILEOPEN;
    fseek(in, 0, SEEK_END);
    size = ftell(in);
    fseek(in, 0, SEEK_SET);
    p = malloc(size > 0 ? size : 1);
    if (size < 12 || fread(p, 1, size, in) != (size_t)size || get32(p) != FCC('R', 'I', 'F', 'F')) {
        fclose(in);
        free(p);
        return AVIERR_BADFORMAT;
    }
    fclose(in);
    if (get32(p + 8) == FCC('A', 'V', 'I', ' '))
        read_list(f, p + 12, size - 12, 0);
    else if (get32(p + 8) == FCC('W', 'A', 'V', 'E'))
        read_wave(f, p + 12, size - 12);
    else {
        free(p);
        return AVIERR_BADFORMAT;
    }
    free(p);
    return 0;
}

/* ---- writing AVI and WAV files ---- */

static void write_avi(Buffer *b, Stream **streams, int n)
{
    size_t riff, hdrl, avih, movi, moviStart;
    uint32_t frames = 0, width = 0, height = 0, usPerFrame = 0, largest = 0;
    int i, j;
    for (i = n - 1; i >= 0; i--) {
        Stream *s = streams[i];
        if (largest_chunk(s) > largest)
            largest = largest_chunk(s);
        if (s->info.fccType == FCC('v', 'i', 'd', 's')) {
            frames = length_of(s);
            usPerFrame = s->info.dwRate ? (uint32_t)(1000000.0 * s->info.dwScale / s->info.dwRate) : 0;
            width = s->info.rcRight - s->info.rcLeft;
            height = s->info.rcBottom - s->info.rcTop;
            if (s->formatSize >= 12) {
                width = get32(s->format + 4);
                height = (uint32_t)abs((int32_t)get32(s->format + 8));
            }
        }
    }
    riff = begin(b, FCC('R', 'I', 'F', 'F'), FCC('A', 'V', 'I', ' '));
    hdrl = begin(b, FCC('L', 'I', 'S', 'T'), FCC('h', 'd', 'r', 'l'));
    avih = begin(b, FCC('a', 'v', 'i', 'h'), 0);
    put32(b, usPerFrame);
    put32(b, 0);
    put32(b, 0);
    put32(b, 0x10);             /* AVIF_HASINDEX */
    put32(b, frames);
    put32(b, 0);
    put32(b, (uint32_t)n);
    put32(b, largest);
    put32(b, width);
    put32(b, height);
    for (i = 0; i < 4; i++)
        put32(b, 0);
    end(b, avih);
    for (i = 0; i < n; i++) {
        Stream *s = streams[i];
        size_t strl = begin(b, FCC('L', 'I', 'S', 'T'), FCC('s', 't', 'r', 'l'));
        size_t strh = begin(b, FCC('s', 't', 'r', 'h'), 0), strf;
        put32(b, s->info.fccType);
        put32(b, s->info.fccHandler);
        put32(b, s->info.dwFlags);
        put16(b, s->info.wPriority);
        put16(b, s->info.wLanguage);
        put32(b, s->info.dwInitialFrames);
        put32(b, s->info.dwScale ? s->info.dwScale : 1);
        put32(b, s->info.dwRate);
        put32(b, s->info.dwStart);
        put32(b, length_of(s));
        put32(b, largest_chunk(s));
        put32(b, s->info.dwQuality);
        put32(b, s->info.dwSampleSize);
        put16(b, (uint16_t)s->info.rcLeft);
        put16(b, (uint16_t)s->info.rcTop);
        put16(b, (uint16_t)s->info.rcRight);
        put16(b, (uint16_t)s->info.rcBottom);
        end(b, strh);
        strf = begin(b, FCC('s', 't', 'r', 'f'), 0);
        put(b, s->format, s->formatSize);
        end(b, strf);
        end(b, strl);
    }
    end(b, hdrl);
    movi = begin(b, FCC('L', 'I', 'S', 'T'), FCC('m', 'o', 'v', 'i'));
    moviStart = movi + 4;
    {
        Buffer index = {0};
        for (i = 0; i < n; i++) {
            Stream *s = streams[i];
            const char *kind = s->info.fccType == FCC('a', 'u', 'd', 's') ? "wb"
                : s->info.fccType == FCC('v', 'i', 'd', 's') ? "db" : "dc";
            uint32_t id = FCC('0' + i / 10, '0' + i % 10, kind[0], kind[1]);
            for (j = 0; j < s->count; j++) {
                size_t chunk = begin(b, id, 0);
                put32(&index, id);
                put32(&index, 0x10);        /* AVIIF_KEYFRAME */
                put32(&index, (uint32_t)(chunk - 4 - moviStart));
                put32(&index, s->chunks[j].size);
                put(b, s->chunks[j].data, s->chunks[j].size);
                end(b, chunk);
            }
        }
        end(b, movi);
        movi = begin(b, FCC('i', 'd', 'x', '1'), 0);
        put(b, index.data, index.size);
        end(b, movi);
        free(index.data);
    }
    end(b, riff);
}

static void write_wave(Buffer *b, Stream *s)
{
    size_t riff = begin(b, FCC('R', 'I', 'F', 'F'), FCC('W', 'A', 'V', 'E')), chunk;
    int j;
    chunk = begin(b, FCC('f', 'm', 't', ' '), 0);
    put(b, s->format, s->formatSize);
    end(b, chunk);
    chunk = begin(b, FCC('d', 'a', 't', 'a'), 0);
    for (j = 0; j < s->count; j++)
        put(b, s->chunks[j].data, s->chunks[j].size);
    end(b, chunk);
    end(b, riff);
}

/* A WAV for one audio stream and a .wav name, else an AVI. */
static int write_file(const char *path, Stream **streams, int n)
{
    Buffer b = {0};
    size_t len = strlen(path);
    FILE *out;
    int ok;
    if (n == 1 && streams[0]->info.fccType == FCC('a', 'u', 'd', 's') && len > 4 && strcasecmp(path + len - 4, ".wav") == 0)
        write_wave(&b, streams[0]);
    else
        write_avi(&b, streams, n);
    out = fopen(path, "wb");
    ok = out && fwrite(b.data, 1, b.size, out) == b.size;
    if (out)
        ok = fclose(out) == 0 && ok;
    free(b.data);
    return ok ? 0 : AVIERR_FILEWRITE;
}

/* ---- the entry points ---- */

void AVIFileInit(void)
{
}

void AVIFileExit(void)
{
}

int AVIFileOpenW(int *ppfile, const uint16_t *szFile, int mode, int handler)
{
    File *f;
    int i, result = 0;
    (void)handler;
    *ppfile = 0;
    for (i = 0; i < MAX_FILES && files[i]; i++)
        ;
    if (i == MAX_FILES || !szFile)
        return AVIERR_FILEOPEN;
    f = calloc(1, sizeof(File));
    utf16_to_utf8(szFile, f->path, sizeof f->path);
    f->writable = (mode & (OF_WRITE | OF_READWRITE | OF_CREATE)) != 0;
    if (mode & OF_CREATE) {
        FILE *out = fopen(f->path, "wb");
        if (out)
            fclose(out);
        else
            result = AVIERR_FILEOPEN;
        f->changed = 1;
    } else {
        result = read_file(f);
    }
    if (result != 0) {
        for (i = 0; i < f->count; i++)
            unref(f->streams[i]);
        free(f);
        return result;
    }
    for (i = 0; files[i]; i++)
        ;
    files[i] = f;
    *ppfile = i + 1;
    return 0;
}

int AVIFileRelease(int pfile)
{
    File *f = file_of(pfile);
    int i, result = 0;
    if (!f)
        return 0;
    if (f->changed && f->writable)
        result = write_file(f->path, f->streams, f->count);
    for (i = 0; i < f->count; i++) {
        f->streams[i]->file = NULL;
        unref(f->streams[i]);
    }
    files[pfile - 1] = NULL;
    free(f);
    return result;
}

int AVIFileCreateStream(int pfile, intptr_t *ppavi, const StreamInfo *psi)
{
    File *f = file_of(pfile);
    Stream *s;
    *ppavi = 0;
    if (!f)
        return AVIERR_BADHANDLE;
    if (!f->writable)
        return AVIERR_READONLY;
    if (!psi || !(s = add_stream(f, psi)))
        return AVIERR_BADPARAM;
    f->changed = 1;
    *ppavi = new_handle(s);
    return 0;
}

int AVIFileGetStream(int pfile, intptr_t *ppavi, int fccType, int lParam)
{
    File *f = file_of(pfile);
    int i;
    *ppavi = 0;
    if (!f)
        return AVIERR_BADHANDLE;
    for (i = 0; i < f->count; i++) {
        if (fccType == 0 || f->streams[i]->info.fccType == (uint32_t)fccType) {
            if (lParam-- == 0) {
                *ppavi = new_handle(f->streams[i]);
                return 0;
            }
        }
    }
    return AVIERR_NODATA;
}

/* Only the uncompressed handler is installed here. */
int AVIMakeCompressedStream(intptr_t *ppsCompressed, intptr_t ppsSource, const unsigned char *lpOptions, int pclsidHandler)
{
    Stream *s = stream_of(ppsSource);
    uint32_t handler = lpOptions ? get32(lpOptions + 4) : 0;
    (void)pclsidHandler;
    *ppsCompressed = 0;
    if (!s)
        return AVIERR_BADHANDLE;
    if (handler != 0 && handler != FCC('D', 'I', 'B', ' '))
        return AVIERR_NOCOMPRESSOR;
    *ppsCompressed = new_handle(s);
    return 0;
}

int AVIStreamSetFormat(intptr_t pavi, int lPos, const void *lpFormat, int cbFormat)
{
    Stream *s = stream_of(pavi);
    (void)lPos;
    if (!s)
        return AVIERR_BADHANDLE;
    if (!lpFormat || cbFormat < 0)
        return AVIERR_BADPARAM;
    set_format(s, lpFormat, cbFormat);
    if (s->file)
        s->file->changed = 1;
    return 0;
}

int AVIStreamWrite(intptr_t pavi, int lStart, int lSamples, const void *lpBuffer, int cbBuffer, int dwFlags, int plSampWritten, int plBytesWritten)
{
    Stream *s = stream_of(pavi);
    (void)lStart; (void)lSamples; (void)dwFlags; (void)plSampWritten; (void)plBytesWritten;
    if (!s)
        return AVIERR_BADHANDLE;
    if (!lpBuffer || cbBuffer < 0)
        return AVIERR_BADPARAM;
    if (s->file && !s->file->writable)
        return AVIERR_READONLY;
    add_chunk(s, lpBuffer, (uint32_t)cbBuffer);
    if (s->file)
        s->file->changed = 1;
    return 0;
}

int AVIStreamRelease(intptr_t pavi)
{
    Stream *s = stream_of(pavi);
    if (s) {
        handles[pavi - 1] = NULL;
        unref(s);
    }
    return 0;
}

int AVIStreamInfoW(intptr_t pavi, StreamInfo *psi, int lSize)
{
    Stream *s = stream_of(pavi);
    StreamInfo info;
    if (!s)
        return AVIERR_BADHANDLE;
    if (!psi || lSize < 0)
        return AVIERR_BADPARAM;
    info = s->info;
    info.dwLength = length_of(s);
    info.dwSuggestedBufferSize = largest_chunk(s);
    memcpy(psi, &info, (size_t)lSize < sizeof info ? (size_t)lSize : sizeof info);
    return 0;
}

int AVIStreamReadFormat(intptr_t pavi, int lPos, void *lpFormat, int *lpcbFormat)
{
    Stream *s = stream_of(pavi);
    (void)lPos;
    if (!s)
        return AVIERR_BADHANDLE;
    if (lpFormat) {
        int n = *lpcbFormat < s->formatSize ? *lpcbFormat : s->formatSize;
        memcpy(lpFormat, s->format, n);
        *lpcbFormat = n;
    } else {
        *lpcbFormat = s->formatSize;
    }
    return 0;
}

int AVIStreamLength(int pavi)
{
    Stream *s = stream_of(pavi);
    return s ? (int)length_of(s) : -1;
}

/* Samples from lStart: bytes of the stream's data, or one frame for video. */
int AVIStreamRead(intptr_t pavi, int lStart, int lSamples, void *lpBuffer, int cbBuffer, int plBytes, int plSamples)
{
    Stream *s = stream_of(pavi);
    (void)plBytes; (void)plSamples;
    if (!s)
        return AVIERR_BADHANDLE;
    if (lStart < 0 || (uint32_t)lStart >= length_of(s))
        return AVIERR_NODATA;
    if (!lpBuffer)
        return 0;
    if (s->info.dwSampleSize) {
        int64_t from = (int64_t)lStart * s->info.dwSampleSize, want = (int64_t)lSamples * s->info.dwSampleSize, at = 0;
        unsigned char *out = lpBuffer;
        int i;
        if (want > cbBuffer)
            want = cbBuffer;
        for (i = 0; i < s->count && want > 0; i++) {
            int64_t size = s->chunks[i].size;
            if (from < at + size) {
                int64_t skip = from > at ? from - at : 0, n = size - skip < want ? size - skip : want;
                memcpy(out, s->chunks[i].data + skip, (size_t)n);
                out += n;
                want -= n;
                from += n;
            }
            at += size;
        }
    } else {
        if ((uint32_t)cbBuffer < s->chunks[lStart].size)
            return AVIERR_BUFFERTOOSMALL;
        memcpy(lpBuffer, s->chunks[lStart].data, s->chunks[lStart].size);
    }
    return 0;
}

intptr_t AVIStreamGetFrameOpen(intptr_t pavi, void *lpbiWanted)
{
    Stream *s = stream_of(pavi);
    (void)lpbiWanted;
    return s && s->formatSize >= 40 ? pavi : 0;
}

/* The frame as a packed DIB: its BITMAPINFOHEADER, then its bits. */
void *AVIStreamGetFrame(intptr_t pg, int lPos)
{
    Stream *s = stream_of(pg);
    if (!s || lPos < 0 || lPos >= s->count)
        return NULL;
    free(s->frame);
    s->frame = malloc(s->formatSize + s->chunks[lPos].size);
    memcpy(s->frame, s->format, s->formatSize);
    memcpy(s->frame + s->formatSize, s->chunks[lPos].data, s->chunks[lPos].size);
    return s->frame;
}

int AVIStreamGetFrameClose(intptr_t pg)
{
    Stream *s = stream_of(pg);
    if (s) {
        free(s->frame);
        s->frame = NULL;
    }
    return 0;
}

int AVISaveVW(const uint16_t *szFile, int pclsidHandler, int lpfnCallback, int nStreams, const intptr_t *ppavi, const void *plpOptions)
{
    Stream *streams[MAX_STREAMS];
    char path[4096];
    int i;
    (void)pclsidHandler; (void)lpfnCallback; (void)plpOptions;
    if (!szFile || nStreams < 1 || nStreams > MAX_STREAMS)
        return AVIERR_BADPARAM;
    for (i = 0; i < nStreams; i++)
        if (!(streams[i] = stream_of(ppavi[i])))
            return AVIERR_BADHANDLE;
    utf16_to_utf8(szFile, path, sizeof path);
    return write_file(path, streams, nStreams);
}

/* A dialog on Windows: none here, answered as OK with the options unchanged. */
int AVISaveOptions(void *hwnd, unsigned int uiFlags, int nStreams, void *ppavi, void *plpOptions)
{
    (void)hwnd; (void)uiFlags; (void)nStreams; (void)ppavi; (void)plpOptions;
    return 1;
}

int AVISaveOptionsFree(int nStreams, void *plpOptions)
{
    (void)nStreams; (void)plpOptions;
    return 0;
}
