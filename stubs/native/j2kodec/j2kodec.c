/*
 * Stands in for j2kodec.dll: the JPEG 2000 codec behind lornevia.toolkit.imaging.codecs.Jp2ImageCodec
 * (Jp2ImageCodec_niencode, _nidecode, _nidecode2, _nithumb, _niavail, _nilevels, _nilayout, _nifree,
 * _nifeatures), which JpegImageCodec also calls to decode baseline JPEG.
 *
 * JPEG 2000 is handed on to OpenJPEG (libopenjp2), JPEG to libjpeg. Encoding writes a J2K codestream
 * in resolution order with one tile-part per resolution, so that the first bytes of a stream hold
 * its low resolutions: niavail tells the downsampling order that the first srclen bytes can be
 * decoded at (1 is full resolution, 0 none), nilevels the number of resolutions, nilayout the byte
 * length that each resolution needs. Decoded pixels are packed rows of interleaved samples, one byte
 * a sample up to 8 bits and two (in the machine's order) above.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <setjmp.h>
#include <stdio.h>
#include <jpeglib.h>
#include <openjpeg-2.5/openjpeg.h>

/* option keys: lornevia.toolkit.imaging.RasterOptions and Jp2ImageCodec */
#define RAS_PIX_FMT 12
#define RAS_BITS_IN_PIXEL 13
#define RAS_BITS_SKIP 14
#define RAS_DIM_X 16
#define RAS_DIM_Y 17
#define RAS_TRUE_COLOUR 1
#define RAS_GREY_SGN 5
#define PLANAR_CONFIGURATION 0x00280006
#define WAVELET 5200
#define PROGRESSIONS 5201
#define RATIO 5206
#define OPT_FLT 29

#define CAN_DECODE 1
#define CAN_ENCODE 2

typedef struct { int width, height, bits, skip, colour, sgn, planar, wavelet, levels; float ratio; } options;

static int32_t get_int(const unsigned char *p)
{
    int32_t v;
    memcpy(&v, p, 4);
    return v;
}

/* Options are (key, type, value) triples of ints (a float value for type OPT_FLT). */
static void read_options(const unsigned char *opts, int size, options *o)
{
    memset(o, 0, sizeof *o);
    o->bits = 8;
    o->wavelet = 1;
    o->ratio = 1;
    o->levels = -1;
    for (int i = 0; i + 12 <= size; i += 12) {
        int32_t key = get_int(opts + i), type = get_int(opts + i + 4), ival = get_int(opts + i + 8);
        float fval;
        memcpy(&fval, opts + i + 8, 4);
        if (key == -1) break;
        switch (key) {
        case RAS_PIX_FMT: o->colour = ival == RAS_TRUE_COLOUR; o->sgn = ival == RAS_GREY_SGN; break;
        case RAS_BITS_IN_PIXEL: o->bits = ival; break;
        case RAS_BITS_SKIP: o->skip = ival; break;
        case RAS_DIM_X: o->width = ival; break;
        case RAS_DIM_Y: o->height = ival; break;
        case PLANAR_CONFIGURATION: o->planar = ival; break;
        case WAVELET: o->wavelet = ival; break;
        case PROGRESSIONS: o->levels = ival; break;
        case RATIO: o->ratio = type == OPT_FLT ? fval : (float)ival; break;
        }
    }
}

/* ---- memory streams for OpenJPEG ---- */

typedef struct { unsigned char *data; size_t size, capacity, at; } memory;

static OPJ_SIZE_T mem_read(void *buf, OPJ_SIZE_T n, void *user)
{
    memory *m = user;
    if (m->at >= m->size) return (OPJ_SIZE_T)-1;
    if (n > m->size - m->at) n = m->size - m->at;
    memcpy(buf, m->data + m->at, n);
    m->at += n;
    return n;
}

static OPJ_SIZE_T mem_write(void *buf, OPJ_SIZE_T n, void *user)
{
    memory *m = user;
    if (m->at + n > m->capacity) {
        size_t c = m->capacity ? m->capacity : 65536;
        while (c < m->at + n) c *= 2;
        unsigned char *d = realloc(m->data, c);
        if (!d) return (OPJ_SIZE_T)-1;
        m->data = d;
        m->capacity = c;
    }
    memcpy(m->data + m->at, buf, n);
    m->at += n;
    if (m->at > m->size) m->size = m->at;
    return n;
}

static OPJ_OFF_T mem_skip(OPJ_OFF_T n, void *user)
{
    memory *m = user;
    if (n < 0 && (size_t)-n > m->at) n = -(OPJ_OFF_T)m->at;
    m->at += n;
    return n;
}

static OPJ_BOOL mem_seek(OPJ_OFF_T to, void *user)
{
    memory *m = user;
    if (to < 0) return OPJ_FALSE;
    m->at = (size_t)to;
    return OPJ_TRUE;
}

static opj_stream_t *mem_stream(memory *m, int input)
{
    opj_stream_t *s = opj_stream_create(65536, input ? OPJ_TRUE : OPJ_FALSE);
    if (!s) return NULL;
    opj_stream_set_user_data(s, m, NULL);
    if (input) {
        opj_stream_set_user_data_length(s, m->size);
        opj_stream_set_read_function(s, mem_read);
    }
    else
        opj_stream_set_write_function(s, mem_write);
    opj_stream_set_skip_function(s, mem_skip);
    opj_stream_set_seek_function(s, mem_seek);
    return s;
}

/* ---- JPEG 2000 codestream markers ---- */

static int is_j2k(const unsigned char *s, int n) { return n >= 4 && s[0] == 0xFF && s[1] == 0x4F && s[2] == 0xFF && s[3] == 0x51; }
static int is_jp2(const unsigned char *s, int n) { return n >= 8 && !memcmp(s, "\0\0\0\x0CjP  ", 8); }
static int is_jpeg(const unsigned char *s, int n) { return n >= 2 && s[0] == 0xFF && s[1] == 0xD8; }

static int be16(const unsigned char *p) { return p[0] << 8 | p[1]; }
static uint32_t be32(const unsigned char *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }

/*
 * Walks the main header (to its COD: the number of resolutions) and the tile-parts (their ends).
 * Returns the number of resolutions, or 0 for a stream that is no J2K codestream.
 */
static int scan_codestream(const unsigned char *s, int n, int32_t *ends, int capacity, int *parts)
{
    int resolutions = 0, at = 2;
    *parts = 0;
    if (!is_j2k(s, n)) return 0;
    while (at + 4 <= n) {
        int marker = be16(s + at);
        if (marker == 0xFF90) break;
        int length = be16(s + at + 2);
        if (marker == 0xFF52 && at + 13 <= n) resolutions = s[at + 13] + 1;
        at += 2 + length;
    }
    while (at + 12 <= n && be16(s + at) == 0xFF90) {
        uint32_t psot = be32(s + at + 6);
        if (psot == 0) psot = (uint32_t)(n - at);
        if (*parts < capacity) ends[*parts] = (int32_t)(at + psot);
        (*parts)++;
        at += (int)psot;
    }
    return resolutions;
}

/* ---- decoding ---- */

/* Packs the components into dst; returns the bytes written, 0 when they don't fit. */
static int pack_image(opj_image_t *img, unsigned char *dst, int dstlen)
{
    int comps = img->numcomps >= 3 ? 3 : 1;
    int w = img->comps[0].w, h = img->comps[0].h, wide = img->comps[0].prec > 8;
    int size = w * h * comps * (wide ? 2 : 1);
    if (size > dstlen) return 0;
    for (int i = 0; i < w * h; i++)
        for (int c = 0; c < comps; c++) {
            int32_t v = img->comps[c].data[i];
            if (wide) {
                uint16_t u = (uint16_t)v;
                memcpy(dst + 2 * (i * comps + c), &u, 2);
            }
            else
                dst[i * comps + c] = (unsigned char)v;
        }
    return size;
}

static opj_image_t *j2k_decode(const unsigned char *src, int srclen, int reduce)
{
    memory m = { (unsigned char *)src, (size_t)srclen, 0, 0 };
    opj_dparameters_t p;
    opj_image_t *img = NULL;
    opj_codec_t *codec = opj_create_decompress(is_jp2(src, srclen) ? OPJ_CODEC_JP2 : OPJ_CODEC_J2K);
    opj_stream_t *s = mem_stream(&m, 1);
    opj_set_default_decoder_parameters(&p);
    p.cp_reduce = reduce;
    if (codec && s && opj_setup_decoder(codec, &p)) {
        opj_decoder_set_strict_mode(codec, OPJ_FALSE);
        if (!opj_read_header(s, codec, &img) || !opj_decode(codec, s, img) || !opj_end_decompress(codec, s)) {
            opj_image_destroy(img);
            img = NULL;
        }
    }
    if (s) opj_stream_destroy(s);
    if (codec) opj_destroy_codec(codec);
    return img;
}

typedef struct { struct jpeg_error_mgr mgr; jmp_buf jump; } jpeg_fail;

static void jpeg_fail_exit(j_common_ptr cinfo)
{
    longjmp(((jpeg_fail *)cinfo->err)->jump, 1);
}

/* Decodes a JPEG stream into dst (or, with dst NULL, a new block); returns its size, 0 on failure. */
static int jpeg_decode(const unsigned char *src, int srclen, unsigned char **dst, int dstlen)
{
    struct jpeg_decompress_struct d;
    jpeg_fail fail;
    unsigned char *volatile out = *dst;
    d.err = jpeg_std_error(&fail.mgr);
    fail.mgr.error_exit = jpeg_fail_exit;
    if (setjmp(fail.jump)) {
        jpeg_destroy_decompress(&d);
        if (!*dst) free(out);
        return 0;
    }
    jpeg_create_decompress(&d);
    jpeg_mem_src(&d, src, srclen);
    jpeg_read_header(&d, TRUE);
    jpeg_start_decompress(&d);
    int stride = d.output_width * d.output_components, size = stride * d.output_height;
    if (!out) out = malloc(size);
    else if (size > dstlen) longjmp(fail.jump, 1);
    while (d.output_scanline < d.output_height) {
        JSAMPROW row = out + (size_t)d.output_scanline * stride;
        jpeg_read_scanlines(&d, &row, 1);
    }
    jpeg_finish_decompress(&d);
    jpeg_destroy_decompress(&d);
    *dst = out;
    return size;
}

/* ---- entry points ---- */

int Jp2ImageCodec_nifeatures(void)
{
    return CAN_DECODE | CAN_ENCODE;
}

int64_t Jp2ImageCodec_niencode(int64_t srcadr, const unsigned char *opts, int optsize, int32_t *dstlen)
{
    options o;
    read_options(opts, optsize, &o);
    dstlen[0] = 0;
    int comps = o.colour ? 3 : 1, prec = o.bits / comps, bytes = (o.bits + o.skip) / comps / 8;
    if (o.width <= 0 || o.height <= 0 || prec < 1 || prec > 16 || bytes < 1 || bytes > 2) return 0;
    opj_image_cmptparm_t cp[3];
    memset(cp, 0, sizeof cp);
    for (int c = 0; c < comps; c++) {
        cp[c].dx = cp[c].dy = 1;
        cp[c].w = o.width;
        cp[c].h = o.height;
        cp[c].prec = prec;
        cp[c].sgnd = o.sgn;
    }
    opj_image_t *img = opj_image_create(comps, cp, o.colour ? OPJ_CLRSPC_SRGB : OPJ_CLRSPC_GRAY);
    if (!img) return 0;
    img->x1 = o.width;
    img->y1 = o.height;
    const unsigned char *src = (const unsigned char *)(intptr_t)srcadr;
    int pixels = o.width * o.height;
    for (int i = 0; i < pixels; i++)
        for (int c = 0; c < comps; c++) {
            size_t at = (size_t)(o.planar && comps > 1 ? c * pixels + i : i * comps + c) * bytes;
            int32_t v;
            if (bytes == 1) v = o.sgn ? (int8_t)src[at] : src[at];
            else {
                uint16_t u;
                memcpy(&u, src + at, 2);
                v = o.sgn ? (int16_t)u : u;
            }
            img->comps[c].data[i] = v;
        }
    opj_cparameters_t p;
    opj_set_default_encoder_parameters(&p);
    int min = o.width < o.height ? o.width : o.height, levels = o.levels > 0 ? o.levels : 6;
    while (levels > 1 && (1 << (levels - 1)) > min) levels--;
    p.numresolution = levels;
    p.irreversible = o.wavelet == 0;
    p.tcp_numlayers = 1;
    p.tcp_rates[0] = (o.wavelet == 1 && o.ratio > 0.999f && o.ratio < 1.001f) || o.ratio <= 1 ? 0 : o.ratio;
    p.cp_disto_alloc = 1;
    p.prog_order = OPJ_RPCL;
    p.tp_on = 1;
    p.tp_flag = 'R';
    memory m = { NULL, 0, 0, 0 };
    opj_codec_t *codec = opj_create_compress(OPJ_CODEC_J2K);
    opj_stream_t *s = mem_stream(&m, 0);
    int ok = codec && s && opj_setup_encoder(codec, &p, img) && opj_start_compress(codec, img, s) &&
             opj_encode(codec, s) && opj_end_compress(codec, s);
    if (s) opj_stream_destroy(s);
    if (codec) opj_destroy_codec(codec);
    opj_image_destroy(img);
    if (!ok) {
        free(m.data);
        return 0;
    }
    dstlen[0] = (int32_t)m.size;
    return (int64_t)(intptr_t)m.data;
}

int Jp2ImageCodec_nidecode(int64_t srcadr, int srclen, int64_t dstadr, int dstlen)
{
    const unsigned char *src = (const unsigned char *)(intptr_t)srcadr;
    unsigned char *dst = (unsigned char *)(intptr_t)dstadr;
    if (is_jpeg(src, srclen)) return jpeg_decode(src, srclen, &dst, dstlen);
    opj_image_t *img = j2k_decode(src, srclen, 0);
    if (!img) return 0;
    int n = pack_image(img, dst, dstlen);
    opj_image_destroy(img);
    return n;
}

/* Decodes to a new block (freed by nifree) at the given downsampling; its size goes to dstlen. */
static int64_t decode_block(const unsigned char *src, int srclen, int reduce, int32_t *dstlen, int32_t *width, int32_t *height)
{
    dstlen[0] = 0;
    opj_image_t *img = j2k_decode(src, srclen, reduce);
    if (!img) return 0;
    int comps = img->numcomps >= 3 ? 3 : 1, size = img->comps[0].w * img->comps[0].h * comps * (img->comps[0].prec > 8 ? 2 : 1);
    unsigned char *dst = malloc(size);
    if (dst && pack_image(img, dst, size) == size) {
        dstlen[0] = size;
        if (width) width[0] = img->comps[0].w;
        if (height) height[0] = img->comps[0].h;
    }
    else {
        free(dst);
        dst = NULL;
    }
    opj_image_destroy(img);
    return (int64_t)(intptr_t)dst;
}

int64_t Jp2ImageCodec_nidecode2(int64_t srcadr, int srclen, int32_t *dstlen)
{
    const unsigned char *src = (const unsigned char *)(intptr_t)srcadr;
    if (is_jpeg(src, srclen)) {
        unsigned char *dst = NULL;
        dstlen[0] = jpeg_decode(src, srclen, &dst, 0);
        return (int64_t)(intptr_t)dst;
    }
    return decode_block(src, srclen, 0, dstlen, NULL, NULL);
}

int64_t Jp2ImageCodec_nithumb(int64_t srcadr, int srclen, int order, int32_t *dstlen, int32_t *width, int32_t *height)
{
    const unsigned char *src = (const unsigned char *)(intptr_t)srcadr;
    int parts, levels = scan_codestream(src, srclen, NULL, 0, &parts);
    if (levels > 0 && order > levels - 1) order = levels - 1;
    if (order < 0) order = 0;
    return decode_block(src, srclen, order, dstlen, width, height);
}

int Jp2ImageCodec_nilevels(int64_t srcadr, int srclen)
{
    int parts;
    return scan_codestream((const unsigned char *)(intptr_t)srcadr, srclen, NULL, 0, &parts);
}

int Jp2ImageCodec_niavail(int64_t srcadr, int srclen)
{
    int32_t ends[64];
    int parts, levels = scan_codestream((const unsigned char *)(intptr_t)srcadr, srclen, ends, 64, &parts);
    int complete = 0;
    for (int i = 0; i < parts && i < 64; i++)
        if (ends[i] <= srclen) complete++;
    if (levels <= 0 || complete == 0) return 0;
    /* one tile-part a resolution: the lowest first */
    if (parts >= levels) return levels - (complete < levels ? complete : levels) + 1;
    return complete == parts && ends[parts - 1] <= srclen ? 1 : 0;
}

/* Mono has no SAFEARRAY return: the lengths go into the array handed in; returns their count. */
int Jp2ImageCodec_nilayout(int64_t srcadr, int srclen, int32_t *layout, int capacity)
{
    int parts;
    int levels = scan_codestream((const unsigned char *)(intptr_t)srcadr, srclen, layout, capacity, &parts);
    if (levels <= 0 || parts != levels) {
        if (capacity > 0) layout[0] = srclen;
        return 1;
    }
    return parts < capacity ? parts : capacity;
}

int64_t Jp2ImageCodec_nifree(int64_t adr)
{
    free((void *)(intptr_t)adr);
    return 0;
}
