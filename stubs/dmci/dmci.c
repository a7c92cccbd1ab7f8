/*
 * Stand-in for dmci.dll, the native audio library that MCI's cAudio calls, for MCI under Mono on
 * Linux, where App.config maps "dmci.dll" to this library. Tags and audio properties come from
 * TagLib's C binding (libtag_c); the indexes are computed here. The structures match
 * src/MetaDataEx.cs field for field; its strings are UTF-16 (CharSet.Unicode).
 *
 * ProcessFileExSI(md, si5a, sifa, prms)
 *   Reads the file at md->filename_path. Returns 1 when TagLib can't open it or doesn't take it
 *   for its format, 2 when it finds no audio in it (no properties, or no sample rate), 3 when
 *   its bytes can't be read; quality then stays 0. Otherwise it fills the tags, length (seconds), bitrate (kbps), sample_rate, channel,
 *   bps (16), the codec name and icodec by extension (.mp3 MP3 3, .wma WMA 4, .ogg Vorbis 5,
 *   .mp4/.m4a/.aac AAC 6) and quality from the bitrate: 3 (High) from 192 kbps up, 2 (Middle)
 *   from 128 kbps, else 1 (Low). crc_id is the CRC-32 of the audio bytes in 8 hex digits.
 *   TagLib reads .aac only inside an MP4 container (.m4a, .mp4): a raw ADTS .aac file gives 1.
 *   The audio bytes are the file less the tags a format keeps at its ends: for MP3 an ID3v2 tag
 *   at the start and an ID3v1 tag at the end, so a re-tagged copy keeps crc_id and indexes.
 *   The indexes are Int32 (si, pos) pairs: the audio bytes are cut into windows, pos is the
 *   window's number from 0 and si the 31-bit FNV-1a hash of its bytes; a last, shorter window is
 *   left out. si5a takes windows of prms->shift bytes, sifa windows of prms->lengthOfIndex
 *   bytes. Both buffers belong to this library until the next call.
 *
 * UpdateFile(md)
 *   Writes title, artist, album, genre, year and track into the file at md->filename_path
 *   through TagLib (its C binding has no composer). Returns 0, or 1 when that fails.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <taglib/tag_c.h>

typedef struct
{
    uint16_t filename[260];
    uint16_t filename_path[260];
    uint16_t title[256];
    uint16_t artist[256];
    uint16_t album[256];
    uint16_t genre[256];
    uint16_t composer[256];
    uint16_t codec[256];
    uint16_t crc_id[64];
    int32_t length;
    int32_t size;
    int32_t sample_rate;
    int32_t bps;
    int32_t rsv;
    int32_t rsv1;
    int16_t year;
    int16_t bitrate;
    uint8_t trck;
    uint8_t icodec;
    uint8_t bitrate_type;
    uint8_t channel;
    uint8_t quality;
} MetaDataEx;

typedef struct
{
    int32_t *data;
    int32_t size;
} ShortIndex;

typedef struct
{
    int32_t lengthOfFragment;
    int32_t shift;
    int32_t stepOfShift;
    int32_t lengthOfIndex;
} Params;

/* UTF-16 (with surrogate pairs) to a new UTF-8 string. */
static char *to_utf8(const uint16_t *s, size_t max)
{
    char *out = malloc(max * 3 + 1), *o = out;
    for (size_t i = 0; i < max && s[i]; i++)
    {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < max && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80)
            *o++ = (char)c;
        else if (c < 0x800)
            *o++ = (char)(0xC0 | c >> 6), *o++ = (char)(0x80 | (c & 0x3F));
        else if (c < 0x10000)
            *o++ = (char)(0xE0 | c >> 12), *o++ = (char)(0x80 | (c >> 6 & 0x3F)), *o++ = (char)(0x80 | (c & 0x3F));
        else
            *o++ = (char)(0xF0 | c >> 18), *o++ = (char)(0x80 | (c >> 12 & 0x3F)),
            *o++ = (char)(0x80 | (c >> 6 & 0x3F)), *o++ = (char)(0x80 | (c & 0x3F));
    }
    *o = 0;
    return out;
}

/* UTF-8 into a UTF-16 buffer of max units, cut to fit and always terminated. */
static void from_utf8(uint16_t *d, size_t max, const char *s)
{
    const unsigned char *p = (const unsigned char *)(s ? s : "");
    size_t n = 0;
    while (*p && n + 1 < max)
    {
        uint32_t c = *p++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        while (more-- > 0 && (*p & 0xC0) == 0x80)
            c = c << 6 | (*p++ & 0x3F);
        if (c >= 0x10000)
        {
            if (n + 2 >= max)
                break;
            c -= 0x10000;
            d[n++] = (uint16_t)(0xD800 + (c >> 10));
            d[n++] = (uint16_t)(0xDC00 + (c & 0x3FF));
        }
        else
            d[n++] = (uint16_t)c;
    }
    d[n] = 0;
}

static uint32_t crc32(const unsigned char *p, size_t n)
{
    uint32_t crc = 0xFFFFFFFFu;
    while (n--)
    {
        crc ^= *p++;
        for (int k = 0; k < 8; k++)
            crc = crc >> 1 ^ (0xEDB88320u & -(crc & 1));
    }
    return ~crc;
}

/* Fills idx with one (si, pos) pair for each whole window of the audio bytes. */
static void make_index(ShortIndex *idx, int32_t **buffer, const unsigned char *p, size_t n, int32_t window)
{
    size_t windows = window > 0 ? n / (size_t)window : 0;
    *buffer = realloc(*buffer, (windows * 2 + 1) * sizeof(int32_t));
    for (size_t w = 0; w < windows; w++)
    {
        uint32_t h = 2166136261u;
        for (const unsigned char *q = p + w * window; q < p + (w + 1) * window; q++)
            h = (h ^ *q) * 16777619u;
        (*buffer)[w * 2] = (int32_t)(h & 0x7FFFFFFF);
        (*buffer)[w * 2 + 1] = (int32_t)w;
    }
    idx->data = *buffer;
    idx->size = (int32_t)(windows * 2);
}

static const char *extension(const char *path)
{
    const char *dot = strrchr(path, '.');
    return dot && !strchr(dot, '/') ? dot : "";
}

int ProcessFileExSI(MetaDataEx *md, ShortIndex *si5a, ShortIndex *sifa, Params *prms)
{
    static int32_t *si5a_buffer, *sifa_buffer;
    char *path = to_utf8(md->filename_path, 260);
    const char *ext = extension(path);
    int stat = 0;

    si5a->data = sifa->data = NULL;
    si5a->size = sifa->size = 0;
    taglib_set_strings_unicode(1);
    TagLib_File *file = taglib_file_new(path);
    const TagLib_AudioProperties *props = NULL;
    if (file == NULL || !taglib_file_is_valid(file))
        stat = 1;
    else if ((props = taglib_file_audioproperties(file)) == NULL || taglib_audioproperties_samplerate(props) <= 0)
        stat = 2;

    unsigned char *bytes = NULL;
    long n = 0;
    FILE *f = stat ? NULL : fopen(path, "rb");
    if (stat == 0)
    {
        if (f != NULL && fseek(f, 0, SEEK_END) == 0 && (n = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0
            && (bytes = malloc(n + 1)) != NULL && fread(bytes, 1, n, f) == (size_t)n)
            stat = 0;
        else
            stat = 3;
    }
    if (f != NULL)
        fclose(f);

    if (stat == 0)
    {
        TagLib_Tag *tag = taglib_file_tag(file);
        from_utf8(md->title, 256, taglib_tag_title(tag));
        from_utf8(md->artist, 256, taglib_tag_artist(tag));
        from_utf8(md->album, 256, taglib_tag_album(tag));
        from_utf8(md->genre, 256, taglib_tag_genre(tag));
        md->year = (int16_t)taglib_tag_year(tag);
        md->trck = (uint8_t)taglib_tag_track(tag);
        taglib_tag_free_strings();

        md->length = taglib_audioproperties_length(props);
        md->bitrate = (int16_t)taglib_audioproperties_bitrate(props);
        md->sample_rate = taglib_audioproperties_samplerate(props);
        md->channel = (uint8_t)taglib_audioproperties_channels(props);
        md->bps = 16;
        md->bitrate_type = 0;
        if (strcasecmp(ext, ".mp3") == 0)
            from_utf8(md->codec, 256, "MP3"), md->icodec = 3;
        else if (strcasecmp(ext, ".wma") == 0)
            from_utf8(md->codec, 256, "WMA"), md->icodec = 4;
        else if (strcasecmp(ext, ".ogg") == 0)
            from_utf8(md->codec, 256, "Vorbis"), md->icodec = 5;
        else
            from_utf8(md->codec, 256, "AAC"), md->icodec = 6;
        md->quality = md->bitrate >= 192 ? 3 : md->bitrate >= 128 ? 2 : 1;

        /* The audio bytes: an MP3 loses its ID3v2 tag (10-byte header, syncsafe size, optional
           footer) and its ID3v1 tag. */
        unsigned char *audio = bytes;
        size_t len = (size_t)n;
        if (md->icodec == 3)
        {
            if (len >= 10 && memcmp(audio, "ID3", 3) == 0)
            {
                size_t tag_len = 10 + ((size_t)(audio[6] & 0x7F) << 21 | (audio[7] & 0x7F) << 14
                                       | (audio[8] & 0x7F) << 7 | (audio[9] & 0x7F))
                                 + ((audio[5] & 0x10) ? 10 : 0);
                tag_len = tag_len > len ? len : tag_len;
                audio += tag_len;
                len -= tag_len;
            }
            if (len >= 128 && memcmp(audio + len - 128, "TAG", 3) == 0)
                len -= 128;
        }
        char crc[16];
        snprintf(crc, sizeof crc, "%08X", crc32(audio, len));
        from_utf8(md->crc_id, 64, crc);
        make_index(si5a, &si5a_buffer, audio, len, prms->shift);
        make_index(sifa, &sifa_buffer, audio, len, prms->lengthOfIndex);
    }

    free(bytes);
    if (file != NULL)
        taglib_file_free(file);
    free(path);
    return stat;
}

int UpdateFile(MetaDataEx *md)
{
    char *path = to_utf8(md->filename_path, 260);
    int stat = 1;

    taglib_set_strings_unicode(1);
    TagLib_File *file = taglib_file_new(path);
    if (file != NULL && taglib_file_is_valid(file))
    {
        TagLib_Tag *tag = taglib_file_tag(file);
        char *s;
        taglib_tag_set_title(tag, s = to_utf8(md->title, 256)), free(s);
        taglib_tag_set_artist(tag, s = to_utf8(md->artist, 256)), free(s);
        taglib_tag_set_album(tag, s = to_utf8(md->album, 256)), free(s);
        taglib_tag_set_genre(tag, s = to_utf8(md->genre, 256)), free(s);
        taglib_tag_set_year(tag, (unsigned int)(md->year < 0 ? 0 : md->year));
        taglib_tag_set_track(tag, md->trck);
        stat = taglib_file_save(file) ? 0 : 1;
    }
    if (file != NULL)
        taglib_file_free(file);
    free(path);
    return stat;
}
