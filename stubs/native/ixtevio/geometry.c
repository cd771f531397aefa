/*
 * Stands in for ixtevio.dll: the geometry of lornevia.toolkit.imaging.GeometricTransformer (the
 * image <-> screen matrices of a displayed image) and of lornevia.toolkit.imaging.Spline3D (the
 * spline library behind curved reformats: fitting, points, tangents, arc lengths).
 */
#include "ixtevio.h"
#include <math.h>
#include <stdlib.h>
#include <string.h>

/* ---- GeometricTransformer ------------------------------------------------------------------ */

/* 3x3 matrices in column order: m[0], m[1] the x column, m[3], m[4] the y column, m[6], m[7] the translation */
static void mat_mul(double *a, const double *b)
{
    double r[9];
    for (int c = 0; c < 3; c++)
        for (int row = 0; row < 3; row++)
            r[c * 3 + row] = a[row] * b[c * 3] + a[3 + row] * b[c * 3 + 1] + a[6 + row] * b[c * 3 + 2];
    memcpy(a, r, sizeof r);
}

static void mat_apply(double *m, double a, double b, double c, double d, double tx, double ty)
{
    double t[9] = { a, b, 0, c, d, 0, tx, ty, 1 };
    mat_mul(m, t);
}

static void translate(double *m, double x, double y) { mat_apply(m, 1, 0, 0, 1, x, y); }
static void scale(double *m, double x, double y) { mat_apply(m, x, 0, 0, y, 0, 0); }

/* turns clockwise on the screen (y grows downwards) by the given degrees */
static void rotate(double *m, double degrees)
{
    double r = degrees * M_PI / 180.0, c = cos(r), s = sin(r);
    if (fabs(c) < 1e-12) c = 0;
    if (fabs(s) < 1e-12) s = 0;
    mat_apply(m, c, s, -s, c, 0, 0);
}

/*
 * Image point (pixel edges at whole numbers, 0 at the left/top edge) to window point: from the
 * raster centre, turned by the twist about its centre (an offset from the raster centre), panned by
 * the shift, scaled by the image zoom, turned by the quarter turn, mirrored by the flip (-1),
 * scaled by the device zoom and put at the window centre plus the device shift. bmat is the inverse.
 */
EXPORT int64_t GeometricTransformer_GetTransforms(double xzoom, double yzoom, double xshift, double yshift, int xsize, int ysize,
                                                  double uzoom, double vzoom, double ushift, double vshift, int usize, int vsize,
                                                  double xcentre, double ycentre, double rotation, int flip, int orientation,
                                                  double *fmat, double *bmat)
{
    double m[9] = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };
    translate(m, usize / 2.0 + ushift, vsize / 2.0 + vshift);
    scale(m, uzoom, vzoom);
    scale(m, flip < 0 ? -1 : 1, 1);
    rotate(m, orientation);
    scale(m, xzoom, yzoom);
    translate(m, xshift, yshift);
    translate(m, xcentre, ycentre);
    rotate(m, rotation);
    translate(m, -xcentre, -ycentre);
    translate(m, -xsize / 2.0, -ysize / 2.0);
    double det = m[0] * m[4] - m[3] * m[1];
    if (det == 0) return 1;
    memcpy(fmat, m, sizeof m);
    double inv[9] = { m[4] / det, -m[1] / det, 0, -m[3] / det, m[0] / det, 0, 0, 0, 1 };
    inv[6] = -(inv[0] * m[6] + inv[3] * m[7]);
    inv[7] = -(inv[1] * m[6] + inv[4] * m[7]);
    memcpy(bmat, inv, sizeof inv);
    return 0;
}

/* ---- Spline3D -------------------------------------------------------------------------------- */

enum { OKAY, BAD_HANDLE, PARAM_ERROR, MALLOC_ERROR };
enum { OPEN, CLOSED };
enum { BSPLINE, CARDINAL };

/* a control point as Coordinate lays it out: x, y, z, then the coordinate space handle */
typedef struct coord3 { double x, y, z; int32_t handle; } coord3;

typedef struct spline {
    int shape, type, order, support;
    double tension, accuracy;
    int map_size, n;
    coord3 *p;
} spline;

typedef struct vec { double x, y, z; } vec;

#define SPLINE(h) spline *s = (spline *)(intptr_t)(h); if (!s) return BAD_HANDLE

EXPORT int64_t Spline3D_Spline1Create(void)
{
    spline *s = calloc(1, sizeof(spline));
    if (!s) return 0;
    s->order = 1;
    s->support = 2;
    s->accuracy = 0.01;
    s->map_size = 256;
    return (int64_t)(intptr_t)s;
}

EXPORT int Spline3D_Spline1Destroy(int64_t h)
{
    SPLINE(h);
    free(s->p);
    free(s);
    return OKAY;
}

EXPORT int Spline3D_Spline1Copy(int64_t source, int64_t dest)
{
    spline *from = (spline *)(intptr_t)source, *to = (spline *)(intptr_t)dest;
    if (!from || !to) return BAD_HANDLE;
    coord3 *p = from->n ? malloc(from->n * sizeof(coord3)) : NULL;
    if (from->n && !p) return MALLOC_ERROR;
    if (p) memcpy(p, from->p, from->n * sizeof(coord3));
    free(to->p);
    *to = *from;
    to->p = p;
    return OKAY;
}

EXPORT int Spline3D_Spline1Encode(int64_t h, int shape, int type, int order, int support, double tension)
{
    SPLINE(h);
    if (order < 1 || (support != 2 && support != 3) || (shape != OPEN && shape != CLOSED) || (type != BSPLINE && type != CARDINAL))
        return PARAM_ERROR;
    s->shape = shape;
    s->type = type;
    s->order = order;
    s->support = support;
    s->tension = tension;
    return OKAY;
}

EXPORT int Spline3D_Spline1SetAcc(int64_t h, double accuracy, int map_size)
{
    SPLINE(h);
    if (accuracy <= 0 || map_size < 2) return PARAM_ERROR;
    s->accuracy = accuracy;
    s->map_size = map_size;
    return OKAY;
}

EXPORT int Spline3D_Spline1GetAcc(int64_t h, int64_t accuracy, int64_t map_size)
{
    SPLINE(h);
    if (accuracy) *(double *)(intptr_t)accuracy = s->accuracy;
    if (map_size) *(int32_t *)(intptr_t)map_size = s->map_size;
    return OKAY;
}

EXPORT int Spline3D_Spline1FitCPoints(int64_t h, int num, int64_t data)
{
    SPLINE(h);
    if (num < 1 || !data) return PARAM_ERROR;
    coord3 *p = malloc(num * sizeof(coord3));
    if (!p) return MALLOC_ERROR;
    memcpy(p, (const void *)(intptr_t)data, num * sizeof(coord3));
    if (s->support == 2)
        for (int i = 0; i < num; i++) p[i].z = 0;
    free(s->p);
    s->p = p;
    s->n = num;
    return OKAY;
}

EXPORT int Spline3D_Spline1CountPoints(int64_t h, int64_t num)
{
    SPLINE(h);
    *(int32_t *)(intptr_t)num = s->n;
    return OKAY;
}

static vec point(const spline *s, int i)
{
    int n = s->n;
    if (s->shape == CLOSED) i = ((i % n) + n) % n;
    else i = i < 0 ? 0 : i >= n ? n - 1 : i;
    vec v = { s->p[i].x, s->p[i].y, s->p[i].z };
    return v;
}

/* the parameter runs over the control points: 0 .. n-1 (open) or 0 .. n (closed) */
static double span(const spline *s) { return s->n < 2 ? 0 : s->shape == CLOSED ? s->n : s->n - 1; }

static vec mix(vec a, double wa, vec b, double wb)
{
    vec r = { a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb };
    return r;
}

/* de Boor on uniform knots; the curve passes through the first and last point of an open spline */
static vec bspline(const spline *s, double t)
{
    int n = s->n, closed = s->shape == CLOSED;
    int d = s->order < n - 1 || closed ? s->order : n - 1;
    if (closed && d > n) d = n;
    int count = closed ? n + d : n;                      /* control points, wrapped when closed */
    int m = count + d + 1;
    double *k = malloc(m * sizeof(double));
    vec *q = malloc((d + 1) * sizeof(vec));
    for (int i = 0; i < m; i++)
        k[i] = closed ? i : i <= d ? 0 : i >= count ? count - d : i - d;
    double lo = closed ? d : 0, hi = closed ? n + d : count - d;
    double u = lo + t / span(s) * (hi - lo);
    if (u >= hi) u = hi - 1e-9;
    int j = d;
    while (j < count - 1 && k[j + 1] <= u) j++;
    for (int i = 0; i <= d; i++) q[i] = point(s, j - d + i);
    for (int r = 1; r <= d; r++)
        for (int i = d; i >= r; i--) {
            int idx = j - d + i;
            double den = k[idx + d - r + 1] - k[idx];
            double a = den == 0 ? 0 : (u - k[idx]) / den;
            q[i] = mix(q[i - 1], 1 - a, q[i], a);
        }
    vec v = q[d];
    free(k);
    free(q);
    return v;
}

/* cardinal spline: through every point, tangents scaled by (1 - tension) */
static vec cardinal(const spline *s, double t)
{
    int n = s->n, i = (int)floor(t);
    if (s->shape == OPEN && i >= n - 1) i = n - 2;
    double f = t - i, c = (1 - s->tension) / 2;
    vec p0 = point(s, i - 1), p1 = point(s, i), p2 = point(s, i + 1), p3 = point(s, i + 2);
    if (s->shape == OPEN && i == 0) p0 = mix(p1, 2, p2, -1);
    if (s->shape == OPEN && i + 2 >= n) p3 = mix(p2, 2, p1, -1);
    vec m1 = mix(p2, c, p0, -c), m2 = mix(p3, c, p1, -c);
    double f2 = f * f, f3 = f2 * f;
    double h00 = 2 * f3 - 3 * f2 + 1, h10 = f3 - 2 * f2 + f, h01 = -2 * f3 + 3 * f2, h11 = f3 - f2;
    vec r = mix(mix(p1, h00, m1, h10), 1, mix(p2, h01, m2, h11), 1);
    return r;
}

static vec evaluate(const spline *s, double t)
{
    double top = span(s);
    if (s->n == 1 || top == 0) return point(s, 0);
    if (t < 0) t = 0;
    if (t > top) t = top;
    if (s->order == 1 || s->n == 2) {
        int i = (int)floor(t);
        if (i >= (int)top) i = (int)top - 1;
        return mix(point(s, i), 1 - (t - i), point(s, i + 1), t - i);
    }
    return s->type == CARDINAL ? cardinal(s, t) : bspline(s, t);
}

static double distance(vec a, vec b)
{
    return sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
}

/* arc length from the start at each of map_size * (span) + 1 parameter steps */
static double *arc_map(const spline *s, int *steps)
{
    int count = (int)(s->map_size * (span(s) > 1 ? span(s) : 1));
    double *len = malloc((count + 1) * sizeof(double));
    vec prev = evaluate(s, 0);
    len[0] = 0;
    for (int i = 1; i <= count; i++) {
        vec cur = evaluate(s, span(s) * i / count);
        len[i] = len[i - 1] + distance(prev, cur);
        prev = cur;
    }
    *steps = count;
    return len;
}

static double arc_at(const spline *s, const double *len, int steps, double t)
{
    double top = span(s);
    if (top == 0) return 0;
    double x = (t < 0 ? 0 : t > top ? top : t) / top * steps;
    int i = (int)floor(x);
    if (i >= steps) return len[steps];
    return len[i] + (len[i + 1] - len[i]) * (x - i);
}

static double index_at(const spline *s, const double *len, int steps, double arc)
{
    if (arc <= 0 || steps == 0) return 0;
    if (arc >= len[steps]) return span(s);
    int lo = 0, hi = steps;
    while (hi - lo > 1) {
        int mid = (lo + hi) / 2;
        if (len[mid] <= arc) lo = mid; else hi = mid;
    }
    double f = len[hi] > len[lo] ? (arc - len[lo]) / (len[hi] - len[lo]) : 0;
    return (lo + f) * span(s) / steps;
}

static double given_or_even(int64_t values, int i, int num, double top)
{
    if (values) return ((const float *)(intptr_t)values)[i];
    return num > 1 ? top * i / (num - 1) : 0;
}

EXPORT int Spline3D_Spline1CPoint(int64_t h, int num, int64_t index, int64_t out)
{
    SPLINE(h);
    if (s->n < 1 || num < 0) return PARAM_ERROR;
    coord3 *r = (coord3 *)(intptr_t)out;
    for (int i = 0; i < num; i++) {
        vec v = evaluate(s, given_or_even(index, i, num, span(s)));
        r[i].x = v.x; r[i].y = v.y; r[i].z = v.z;
        r[i].handle = s->p[0].handle;
    }
    return OKAY;
}

EXPORT int Spline3D_Spline1CTangent(int64_t h, int num, int64_t index, int64_t out)
{
    SPLINE(h);
    if (s->n < 2 || num < 0) return PARAM_ERROR;
    coord3 *r = (coord3 *)(intptr_t)out;
    double e = span(s) * 1e-4;
    for (int i = 0; i < num; i++) {
        double t = given_or_even(index, i, num, span(s));
        double a = t - e < 0 ? 0 : t - e, b = t + e > span(s) ? span(s) : t + e;
        vec d = mix(evaluate(s, b), 1, evaluate(s, a), -1);
        double l = sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        if (l == 0) l = 1;
        r[i].x = d.x / l; r[i].y = d.y / l; r[i].z = d.z / l;
        r[i].handle = s->p[0].handle;
    }
    return OKAY;
}

EXPORT int Spline3D_Spline1ArcLen(int64_t h, int num, int64_t index, int64_t out)
{
    SPLINE(h);
    if (s->n < 1 || num < 0) return PARAM_ERROR;
    int steps;
    double *len = arc_map(s, &steps);
    float *r = (float *)(intptr_t)out;
    for (int i = 0; i < num; i++)
        r[i] = (float)arc_at(s, len, steps, given_or_even(index, i, num, span(s)));
    free(len);
    return OKAY;
}

EXPORT int Spline3D_Spline1Index(int64_t h, int num, int64_t arc, int64_t out)
{
    SPLINE(h);
    if (s->n < 1 || num < 0) return PARAM_ERROR;
    int steps;
    double *len = arc_map(s, &steps);
    float *r = (float *)(intptr_t)out;
    for (int i = 0; i < num; i++)
        r[i] = (float)index_at(s, len, steps, given_or_even(arc, i, num, len[steps]));
    free(len);
    return OKAY;
}

/* the packed definition: ints shape, type, order, support, n, a double tension, then the points */
EXPORT int Spline3D_Spline1PacketSize(int64_t h, int64_t length)
{
    SPLINE(h);
    *(int32_t *)(intptr_t)length = 5 * 4 + 4 + 8 + s->n * 3 * 8;
    return OKAY;
}

EXPORT int Spline3D_Spline1Pack(int64_t h, int size, int64_t buffer)
{
    SPLINE(h);
    int need = 5 * 4 + 4 + 8 + s->n * 3 * 8;
    if (size < need) return PARAM_ERROR;
    char *p = (char *)(intptr_t)buffer;
    int32_t head[6] = { s->shape, s->type, s->order, s->support, s->n, 0 };
    memcpy(p, head, sizeof head);
    memcpy(p + 24, &s->tension, 8);
    for (int i = 0; i < s->n; i++) {
        double xyz[3] = { s->p[i].x, s->p[i].y, s->p[i].z };
        memcpy(p + 32 + i * 24, xyz, 24);
    }
    return OKAY;
}
