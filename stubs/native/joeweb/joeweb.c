/*
 * Stands in for joeweb.dll: the image codecs behind lornevia.net.util.codecs.EncodedImage
 * (EncodedImage_nihascodec, _niencode, _nidecode, _nioffsets, _nigeometry, _nifree).
 *
 * An encoded image is a block that starts with the int of its format (EncodedImage.Mime, in the
 * machine's byte order) followed by the coded data:
 *   JPEG  (5410)  a JPEG stream (libjpeg), 8-bit grey or RGB;
 *   PNG   (18693) a PNG stream (libpng), 8- or 16-bit grey or RGB;
 *   OCTET (5330)  ints width, height, bits per pixel, then the raw pixels.
 * JP2 and HDP have no codec here (nihascodec answers false). A block is one part: its offsets
 * are its length alone. Decoded pixels are packed rows, 16-bit samples in the machine's order.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <setjmp.h>
#include <jpeglib.h>
#include <png.h>

#define MIME_JP2 5004
#define MIME_HDP 24948
#define MIME_JPEG 5410
#define MIME_PNG 18693
#define MIME_OCTETS 5330

/* option keys: lornevia.toolkit.imaging.RasterOptions and EncodedImage.Options */
#define RAS_PIX_FMT 12
#define RAS_BITS_IN_PIXEL 13
#define RAS_DIM_X 16
#define RAS_DIM_Y 17
#define RAS_TRUE_COLOUR 1
#define OPT_QUALITY 5204
#define OPT_MIME 5205
#define OPT_INTERLACE 5207
#define OPT_INT 21
#define OPT_FLT 29

typedef struct { int width, height, bits, colour, mime, interlace; float quality; } options;

static int mime_of(const unsigned char *src, int srclen)
{
    int32_t mime;
    if (srclen < 4) return 0;
    memcpy(&mime, src, 4);
    if ((mime & 0x00FFFFFF) == MIME_HDP) return MIME_HDP;
    return mime;
}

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
    o->quality = 75;
    for (int i = 0; i + 12 <= size; i += 12) {
        int32_t key = get_int(opts + i), type = get_int(opts + i + 4), ival = get_int(opts + i + 8);
        float fval;
        memcpy(&fval, opts + i + 8, 4);
        if (key == -1) break;
        switch (key) {
        case RAS_PIX_FMT: o->colour = (ival == RAS_TRUE_COLOUR); break;
        case RAS_BITS_IN_PIXEL: o->bits = ival; break;
        case RAS_DIM_X: o->width = ival; break;
        case RAS_DIM_Y: o->height = ival; break;
        case OPT_MIME: o->mime = ival; break;
        case OPT_INTERLACE: o->interlace = ival; break;
        case OPT_QUALITY: o->quality = type == OPT_FLT ? fval : (float)ival; break;
        }
    }
    /* a quality given as a fraction is taken as per cent */
    if (o->quality <= 1.0f) o->quality *= 100.0f;
}

/* A growing memory block that starts with the format int. */
typedef struct { unsigned char *data; size_t size, capacity; } block;

static int block_put(block *b, const void *p, size_t n)
{
    if (b->size + n > b->capacity) {
        size_t c = b->capacity ? b->capacity : 4096;
        while (c < b->size + n) c *= 2;
        unsigned char *d = realloc(b->data, c);
        if (!d) return 0;
        b->data = d;
        b->capacity = c;
    }
    memcpy(b->data + b->size, p, n);
    b->size += n;
    return 1;
}

/* ---- JPEG ---- */

typedef struct { struct jpeg_error_mgr mgr; jmp_buf jump; } jpeg_fail;

static void jpeg_fail_exit(j_common_ptr cinfo)
{
    longjmp(((jpeg_fail *)cinfo->err)->jump, 1);
}

static int jpeg_encode(const unsigned char *src, const options *o, block *out)
{
    struct jpeg_compress_struct c;
    jpeg_fail fail;
    unsigned char *mem = NULL;
    unsigned long size = 0;
    int channels = o->colour ? 3 : 1;
    if (o->bits != 8 * channels) return 0;
    c.err = jpeg_std_error(&fail.mgr);
    fail.mgr.error_exit = jpeg_fail_exit;
    if (setjmp(fail.jump)) {
        jpeg_destroy_compress(&c);
        free(mem);
        return 0;
    }
    jpeg_create_compress(&c);
    jpeg_mem_dest(&c, &mem, &size);
    c.image_width = o->width;
    c.image_height = o->height;
    c.input_components = channels;
    c.in_color_space = o->colour ? JCS_RGB : JCS_GRAYSCALE;
    jpeg_set_defaults(&c);
    jpeg_set_quality(&c, (int)o->quality, TRUE);
    jpeg_start_compress(&c, TRUE);
    while (c.next_scanline < c.image_height) {
        JSAMPROW row = (JSAMPROW)(src + (size_t)c.next_scanline * o->width * channels);
        jpeg_write_scanlines(&c, &row, 1);
    }
    jpeg_finish_compress(&c);
    jpeg_destroy_compress(&c);
    int ok = block_put(out, mem, size);
    free(mem);
    return ok;
}

static int jpeg_decode(const unsigned char *src, int srclen, unsigned char *dst, int dstlen, int dims[3])
{
    struct jpeg_decompress_struct d;
    jpeg_fail fail;
    int written = 0;
    d.err = jpeg_std_error(&fail.mgr);
    fail.mgr.error_exit = jpeg_fail_exit;
    if (setjmp(fail.jump)) {
        jpeg_destroy_decompress(&d);
        return written;
    }
    jpeg_create_decompress(&d);
    jpeg_mem_src(&d, src, srclen);
    jpeg_read_header(&d, TRUE);
    if (dims) {
        dims[0] = d.image_width;
        dims[1] = d.image_height;
        dims[2] = 8 * d.num_components;
        jpeg_destroy_decompress(&d);
        return 0;
    }
    jpeg_start_decompress(&d);
    int stride = d.output_width * d.output_components;
    while (d.output_scanline < d.output_height && written + stride <= dstlen) {
        JSAMPROW row = dst + written;
        jpeg_read_scanlines(&d, &row, 1);
        written += stride;
    }
    if (d.output_scanline == d.output_height) jpeg_finish_decompress(&d);
    jpeg_destroy_decompress(&d);
    return written;
}

/* ---- PNG ---- */

/* PNG keeps 16-bit samples big endian: they are swapped on a little-endian machine. */
static int little_endian(void)
{
    uint16_t one = 1;
    return *(unsigned char *)&one;
}

static void png_write_block(png_structp png, png_bytep data, png_size_t n)
{
    if (!block_put((block *)png_get_io_ptr(png), data, n)) png_error(png, "out of memory");
}

static void png_flush_block(png_structp png) { (void)png; }

static int png_encode(const unsigned char *src, const options *o, block *out)
{
    int channels = o->colour ? 3 : 1;
    int depth = o->bits / channels;
    if (depth != 8 && depth != 16) return 0;
    png_structp png = png_create_write_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop info = png ? png_create_info_struct(png) : NULL;
    if (!info || setjmp(png_jmpbuf(png))) {
        png_destroy_write_struct(&png, &info);
        return 0;
    }
    png_set_write_fn(png, out, png_write_block, png_flush_block);
    png_set_IHDR(png, info, o->width, o->height, depth, o->colour ? PNG_COLOR_TYPE_RGB : PNG_COLOR_TYPE_GRAY,
                 o->interlace ? PNG_INTERLACE_ADAM7 : PNG_INTERLACE_NONE, PNG_COMPRESSION_TYPE_DEFAULT,
                 PNG_FILTER_TYPE_DEFAULT);
    png_write_info(png, info);
    if (depth == 16 && little_endian()) png_set_swap(png);
    int passes = png_set_interlace_handling(png);
    size_t stride = (size_t)o->width * channels * depth / 8;
    for (int p = 0; p < passes; p++)
        for (int y = 0; y < o->height; y++) png_write_row(png, (png_const_bytep)(src + y * stride));
    png_write_end(png, info);
    png_destroy_write_struct(&png, &info);
    return 1;
}

typedef struct { const unsigned char *data; size_t size, at; } source;

static void png_read_source(png_structp png, png_bytep data, png_size_t n)
{
    source *s = (source *)png_get_io_ptr(png);
    if (s->at + n > s->size) png_error(png, "truncated");
    memcpy(data, s->data + s->at, n);
    s->at += n;
}

static int png_decode(const unsigned char *src, int srclen, unsigned char *dst, int dstlen, int dims[3])
{
    source s = { src, (size_t)srclen, 0 };
    int written = 0;
    png_structp png = png_create_read_struct(PNG_LIBPNG_VER_STRING, NULL, NULL, NULL);
    png_infop info = png ? png_create_info_struct(png) : NULL;
    if (!info || setjmp(png_jmpbuf(png))) {
        png_destroy_read_struct(&png, &info, NULL);
        return written;
    }
    png_set_read_fn(png, &s, png_read_source);
    png_read_info(png, info);
    int depth = png_get_bit_depth(png, info), channels = png_get_channels(png, info);
    int width = png_get_image_width(png, info), height = png_get_image_height(png, info);
    if (dims) {
        dims[0] = width;
        dims[1] = height;
        dims[2] = depth * channels;
        png_destroy_read_struct(&png, &info, NULL);
        return 0;
    }
    if (depth == 16 && little_endian()) png_set_swap(png);
    png_read_update_info(png, info);
    size_t stride = png_get_rowbytes(png, info);
    if ((size_t)dstlen < stride * height) {
        png_destroy_read_struct(&png, &info, NULL);
        return 0;
    }
    png_bytep *rows = malloc(sizeof(png_bytep) * height);
    for (int y = 0; y < height; y++) rows[y] = dst + y * stride;
    png_read_image(png, rows);
    free(rows);
    written = (int)(stride * height);
    png_destroy_read_struct(&png, &info, NULL);
    return written;
}

/* ---- entry points ---- */

int EncodedImage_nihascodec(int mime)
{
    return mime == MIME_JPEG || mime == MIME_PNG || mime == MIME_OCTETS;
}

int64_t EncodedImage_niencode(int64_t src, const unsigned char *opts, int optsize, int32_t *dstlen)
{
    options o;
    block out = { NULL, 0, 0 };
    int ok = 0;
    read_options(opts, optsize, &o);
    dstlen[0] = 0;
    if (o.width <= 0 || o.height <= 0) return 0;
    int32_t mime = o.mime;
    if (!block_put(&out, &mime, 4)) return 0;
    switch (mime) {
    case MIME_JPEG: ok = jpeg_encode((const unsigned char *)(intptr_t)src, &o, &out); break;
    case MIME_PNG: ok = png_encode((const unsigned char *)(intptr_t)src, &o, &out); break;
    case MIME_OCTETS: {
        int32_t head[3] = { o.width, o.height, o.bits };
        ok = block_put(&out, head, sizeof head) &&
             block_put(&out, (const void *)(intptr_t)src, (size_t)o.width * o.height * o.bits / 8);
        break;
    }
    }
    if (!ok) {
        free(out.data);
        return 0;
    }
    dstlen[0] = (int32_t)out.size;
    return (int64_t)(intptr_t)out.data;
}

int EncodedImage_nidecode(int64_t srcaddr, int srclen, int64_t dstadr, int dstlen)
{
    const unsigned char *src = (const unsigned char *)(intptr_t)srcaddr;
    unsigned char *dst = (unsigned char *)(intptr_t)dstadr;
    switch (mime_of(src, srclen)) {
    case MIME_JPEG: return jpeg_decode(src + 4, srclen - 4, dst, dstlen, NULL);
    case MIME_PNG: return png_decode(src + 4, srclen - 4, dst, dstlen, NULL);
    case MIME_OCTETS: {
        if (srclen < 16) return 0;
        int n = srclen - 16 < dstlen ? srclen - 16 : dstlen;
        memcpy(dst, src + 16, n);
        return n;
    }
    }
    return 0;
}

int EncodedImage_nioffsets(int64_t srcadr, int srclen, int32_t *offsets, int size)
{
    (void)srcadr;
    if (offsets && size > 0) offsets[0] = srclen;
    return 1;
}

void EncodedImage_nigeometry(int64_t srcadr, int srclen, int32_t *dims)
{
    const unsigned char *src = (const unsigned char *)(intptr_t)srcadr;
    dims[0] = dims[1] = dims[2] = 0;
    switch (mime_of(src, srclen)) {
    case MIME_JPEG: jpeg_decode(src + 4, srclen - 4, NULL, 0, dims); break;
    case MIME_PNG: png_decode(src + 4, srclen - 4, NULL, 0, dims); break;
    case MIME_OCTETS:
        if (srclen >= 16) {
            dims[0] = get_int(src + 4);
            dims[1] = get_int(src + 8);
            dims[2] = get_int(src + 12);
        }
        break;
    }
}

int64_t EncodedImage_nifree(int mime, int64_t heap)
{
    (void)mime;
    free((void *)(intptr_t)heap);
    return 0;
}
