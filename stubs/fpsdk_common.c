/*
 * Stand-in for the native fpSDK libraries: the common part compiled into each of them. It reads
 * binary PGM images, finds the frame, quality, orientation field, singularities, skeleton and
 * minutiae, writes and reads the template format, and matches minutiae. Not the real engine.
 */
#include "fpsdk.h"
#include <math.h>
#include <stdlib.h>

#define PI 3.14159265358979323846

/* ---- handles and algorithm IDs ---- */

void *fp_init(const char *algorithm, const char *own)
{
    if (algorithm && algorithm[0] && strcmp(algorithm, own) != 0)
        return NULL;
    return calloc(1, sizeof(fp_handle));
}

void fp_close(void *handle)
{
    if (handle)
        free(((fp_handle *)handle)->loaded);
    free(handle);
}

int fp_copy_id(const char *id, char *buffer, uint32_t *length)
{
    if (!buffer || !length)
        return FP_ERR_NULL;
    size_t n = strlen(id) > 64 ? 64 : strlen(id);
    if (*length < n + 1) /* length comes in as the buffer's capacity */
        return FP_ERR_SIZE;
    memcpy(buffer, id, n);
    buffer[n] = 0;
    *length = (uint32_t)n;
    return FP_OK;
}

/* ---- template format ---- */

uint32_t fp_checksum(const uint8_t *data, size_t size)
{
    uint32_t h = 2166136261u;
    for (size_t i = 0; i < size; ++i)
        h = (h ^ data[i]) * 16777619u;
    return h;
}

size_t fp_record_size(const fp_record *r)
{
    size_t area = (size_t)fp_frame_width(r->frame) * fp_frame_height(r->frame);
    return sizeof(fp_record) + ((area + 3) & ~(size_t)3);
}

/* Checks a template and lists its records (recs: room for FP_MAX_FINGERS, or NULL). */
int fp_open(const uint8_t *t, const fp_record **recs, uint32_t *count)
{
    if (!t)
        return FP_ERR_NULL;
    const fp_header *h = (const fp_header *)t;
    if (h->magic != FP_MAGIC || h->format != FP_FORMAT || h->size < sizeof(fp_header) || h->count > FP_MAX_FINGERS)
        return FP_ERR_TEMPLATE;
    if (fp_checksum(t + sizeof(fp_header), h->size - sizeof(fp_header)) != h->checksum)
        return FP_ERR_TEMPLATE;
    size_t offset = sizeof(fp_header);
    for (uint32_t i = 0; i < h->count; ++i)
    {
        const fp_record *r = (const fp_record *)(t + offset);
        if (offset + sizeof(fp_record) > h->size || r->nmin > FP_MAX_MINUTIAE || r->nsing > FP_MAX_SINGULARITIES ||
            fp_frame_width(r->frame) < 1 || fp_frame_height(r->frame) < 1)
            return FP_ERR_TEMPLATE;
        if (recs)
            recs[i] = r;
        offset += fp_record_size(r);
    }
    if (offset != h->size)
        return FP_ERR_TEMPLATE;
    if (count)
        *count = h->count;
    return FP_OK;
}

int fp_get_record(const uint8_t *t, int64_t index, const fp_record **rec)
{
    const fp_record *recs[FP_MAX_FINGERS];
    uint32_t count;
    int rc = fp_open(t, recs, &count);
    if (rc != FP_OK)
        return rc;
    if (index < 0 || index >= count)
        return FP_ERR_INDEX;
    *rec = recs[index];
    return FP_OK;
}

uint8_t *fp_template_new(const fp_record *const *recs, uint32_t count, uint32_t *size)
{
    size_t total = sizeof(fp_header);
    for (uint32_t i = 0; i < count; ++i)
        total += fp_record_size(recs[i]);
    uint8_t *t = malloc(total);
    if (!t)
        return NULL;
    fp_header *h = (fp_header *)t;
    size_t offset = sizeof(fp_header);
    for (uint32_t i = 0; i < count; ++i)
    {
        memcpy(t + offset, recs[i], fp_record_size(recs[i]));
        offset += fp_record_size(recs[i]);
    }
    h->magic = FP_MAGIC;
    h->format = FP_FORMAT;
    h->size = (uint32_t)total;
    h->count = count;
    h->checksum = fp_checksum(t + sizeof(fp_header), total - sizeof(fp_header));
    *size = (uint32_t)total;
    return t;
}

int fp_views(const uint8_t *t, fp_view *views, uint32_t *count)
{
    const fp_record *recs[FP_MAX_FINGERS];
    int rc = fp_open(t, recs, count);
    if (rc != FP_OK)
        return rc;
    for (uint32_t i = 0; i < *count; ++i)
    {
        views[i].finger = recs[i]->finger;
        views[i].n = recs[i]->nmin;
        views[i].min = recs[i]->min;
    }
    return FP_OK;
}

/* ---- image reading ---- */

static int pgm_number(const uint8_t *d, size_t *pos, int *value)
{
    for (;;)
    {
        while (*pos < 1024 && (d[*pos] == ' ' || d[*pos] == '\t' || d[*pos] == '\r' || d[*pos] == '\n'))
            ++*pos;
        if (*pos >= 1024 || d[*pos] != '#')
            break;
        while (*pos < 1024 && d[*pos] != '\n')
            ++*pos;
    }
    int digits = 0;
    for (*value = 0; *pos < 1024 && d[*pos] >= '0' && d[*pos] <= '9' && digits < 6; ++*pos, ++digits)
        *value = *value * 10 + (d[*pos] - '0');
    return digits > 0 && digits < 6;
}

int fp_read_pgm(const uint8_t *data, int *width, int *height, const uint8_t **pixels)
{
    if (!data)
        return FP_ERR_NULL;
    size_t pos = 2;
    int maxval;
    if (data[0] != 'P' || data[1] != '5' || !pgm_number(data, &pos, width) || !pgm_number(data, &pos, height) ||
        !pgm_number(data, &pos, &maxval) || (data[pos] != ' ' && data[pos] != '\n' && data[pos] != '\r' && data[pos] != '\t'))
        return FP_ERR_IMAGE;
    if (*width < 1 || *height < 1 || *width > 4096 || *height > 4096 || maxval < 1 || maxval > 255)
        return FP_ERR_IMAGE;
    *pixels = data + pos + 1;
    return FP_OK;
}

/* ---- frame and quality ---- */

static void shrink(int32_t *low, int32_t *high, int max)
{
    if (max > 0 && *high - *low + 1 > max)
    {
        int centre = (*low + *high) / 2;
        *low = centre - max / 2;
        *high = *low + max - 1;
    }
}

int fp_find_frame(const uint8_t *pix, int w, int h, int maxw, int maxh, fp_frame *frame)
{
    double sum = 0;
    for (long i = 0; i < (long)w * h; ++i)
        sum += pix[i];
    double mean = sum / ((double)w * h);
    fp_frame f = { w, -1, h, -1 };
    for (int y = 0; y < h; ++y)
        for (int x = 0; x < w; ++x)
            if (pix[(long)y * w + x] < mean)
            {
                if (x < f.left) f.left = x;
                if (x > f.right) f.right = x;
                if (y < f.top) f.top = y;
                if (y > f.bottom) f.bottom = y;
            }
    if (f.right < 0)
        return FP_ERR_IMAGE;
    shrink(&f.left, &f.right, maxw);
    shrink(&f.top, &f.bottom, maxh);
    *frame = f;
    return FP_OK;
}

uint8_t fp_quality(const uint8_t *pix, int w, fp_frame f)
{
    double sum = 0, sum2 = 0, n = (double)fp_frame_width(f) * fp_frame_height(f);
    for (int y = f.top; y <= f.bottom; ++y)
        for (int x = f.left; x <= f.right; ++x)
        {
            double p = pix[(long)y * w + x];
            sum += p;
            sum2 += p * p;
        }
    double var = sum2 / n - (sum / n) * (sum / n);
    double q = sqrt(var > 0 ? var : 0) * 100.0 / 128.0;
    return (uint8_t)(q > 100 ? 100 : q);
}

/* ---- orientation field, singularities and pattern ---- */

static double wrap90(double d)
{
    while (d > 90) d -= 180;
    while (d <= -90) d += 180;
    return d;
}

static int classify(const fp_record *rec)
{
    int loops = 0, deltas = 0, whorls = 0;
    const fp_singularity *loop = NULL, *delta = NULL;
    for (uint32_t i = 0; i < rec->nsing; ++i)
    {
        const fp_singularity *s = &rec->sing[i];
        if (s->type == FP_SING_WHORL) ++whorls;
        if (s->type == FP_SING_LOOP) { ++loops; loop = s; }
        if (s->type == FP_SING_DELTA) { ++deltas; delta = s; }
    }
    if (whorls + loops + deltas == 0)
        return FP_ARCH;
    if (whorls > 0 || loops == 2)
        return deltas <= 2 ? FP_WHORL : FP_WHORL_UNKNOWN;
    if (loops == 1 && deltas == 1)
        return abs(delta->x - loop->x) < 2 * FP_BLOCK ? FP_TENTED_ARCH : delta->x < loop->x ? FP_RIGHT_LOOP : FP_LEFT_LOOP;
    if (loops == 1 && deltas == 0)
        return 2 * loop->x < rec->frame.left + rec->frame.right ? FP_RIGHT_LOOP_UNKNOWN : FP_LEFT_LOOP_UNKNOWN;
    return FP_WHORL_UNKNOWN;
}

void fp_singularities(const uint8_t *pix, int w, int h, fp_frame f, fp_record *rec)
{
    int bw = fp_frame_width(f) / FP_BLOCK, bh = fp_frame_height(f) / FP_BLOCK;
    rec->nsing = 0;
    if (bw >= 3 && bh >= 3)
    {
        double *v = calloc((size_t)bw * bh * 2, sizeof(double)), *theta = calloc((size_t)bw * bh, sizeof(double));
        int strength[FP_MAX_SINGULARITIES];
        /* The doubled gradient angle of each block, from central differences. */
        for (int by = 0; by < bh; ++by)
            for (int bx = 0; bx < bw; ++bx)
                for (int y = f.top + by * FP_BLOCK; y < f.top + (by + 1) * FP_BLOCK; ++y)
                    for (int x = f.left + bx * FP_BLOCK; x < f.left + (bx + 1) * FP_BLOCK; ++x)
                    {
                        if (x < 1 || y < 1 || x >= w - 1 || y >= h - 1)
                            continue;
                        double gx = pix[(long)y * w + x + 1] - pix[(long)y * w + x - 1];
                        double gy = pix[(long)(y + 1) * w + x] - pix[(long)(y - 1) * w + x];
                        v[(by * bw + bx) * 2] += gx * gx - gy * gy;
                        v[(by * bw + bx) * 2 + 1] += 2 * gx * gy;
                    }
        /* Smoothed over 3x3 blocks, then halved into an orientation in degrees. */
        for (int by = 0; by < bh; ++by)
            for (int bx = 0; bx < bw; ++bx)
            {
                double sx = 0, sy = 0;
                for (int dy = -1; dy <= 1; ++dy)
                    for (int dx = -1; dx <= 1; ++dx)
                        if (bx + dx >= 0 && bx + dx < bw && by + dy >= 0 && by + dy < bh)
                        {
                            sx += v[((by + dy) * bw + bx + dx) * 2];
                            sy += v[((by + dy) * bw + bx + dx) * 2 + 1];
                        }
                theta[by * bw + bx] = atan2(sy, sx) * 90.0 / PI;
            }
        /* Poincaré index over the ring of the eight neighbouring blocks. */
        static const int ring[9][2] = { { -1, -1 }, { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 1 }, { -1, 1 }, { -1, 0 }, { -1, -1 } };
        for (int by = 1; by < bh - 1; ++by)
            for (int bx = 1; bx < bw - 1; ++bx)
            {
                double sum = 0;
                for (int k = 0; k < 8; ++k)
                    sum += wrap90(theta[(by + ring[k + 1][1]) * bw + bx + ring[k + 1][0]] - theta[(by + ring[k][1]) * bw + bx + ring[k][0]]);
                int index = (int)lround(sum / 180.0);
                if (index != 1 && index != -1 && index != 2)
                    continue;
                fp_singularity s = { f.left + bx * FP_BLOCK + FP_BLOCK / 2, f.top + by * FP_BLOCK + FP_BLOCK / 2,
                                     index == 2 ? FP_SING_WHORL : index == 1 ? FP_SING_LOOP : FP_SING_DELTA };
                /* Neighbouring rings see the same point: keep the strongest of them. */
                uint32_t i = 0;
                while (i < rec->nsing && (abs(rec->sing[i].x - s.x) > 2 * FP_BLOCK || abs(rec->sing[i].y - s.y) > 2 * FP_BLOCK))
                    ++i;
                if (i == rec->nsing && rec->nsing < FP_MAX_SINGULARITIES)
                    ++rec->nsing;
                else if (i == rec->nsing || abs(index) <= strength[i])
                    continue;
                rec->sing[i] = s;
                strength[i] = abs(index);
            }
        free(v);
        free(theta);
    }
    rec->pattern = classify(rec);
}

/* ---- skeleton and minutiae ---- */

uint8_t *fp_skeleton(const uint8_t *pix, int w, fp_frame f)
{
    int fw = fp_frame_width(f), fh = fp_frame_height(f), r = FP_BLOCK;
    uint8_t *s = calloc((size_t)fw * fh, 1), *mark = calloc((size_t)fw * fh, 1);
    double *integral = calloc((size_t)(fw + 1) * (fh + 1), sizeof(double));
    /* Binarise: a ridge pixel is darker than the mean of its window. */
    for (int y = 0; y < fh; ++y)
        for (int x = 0; x < fw; ++x)
            integral[(y + 1) * (fw + 1) + x + 1] = pix[(long)(f.top + y) * w + f.left + x] + integral[y * (fw + 1) + x + 1] +
                                                   integral[(y + 1) * (fw + 1) + x] - integral[y * (fw + 1) + x];
    for (int y = 1; y < fh - 1; ++y)
        for (int x = 1; x < fw - 1; ++x)
        {
            int x0 = x - r < 0 ? 0 : x - r, x1 = x + r + 1 > fw ? fw : x + r + 1;
            int y0 = y - r < 0 ? 0 : y - r, y1 = y + r + 1 > fh ? fh : y + r + 1;
            double sum = integral[y1 * (fw + 1) + x1] - integral[y0 * (fw + 1) + x1] - integral[y1 * (fw + 1) + x0] + integral[y0 * (fw + 1) + x0];
            s[y * fw + x] = pix[(long)(f.top + y) * w + f.left + x] < sum / ((x1 - x0) * (y1 - y0));
        }
    /* Zhang-Suen thinning. */
    for (int changed = 1; changed;)
    {
        changed = 0;
        for (int step = 0; step < 2; ++step)
        {
            for (int y = 1; y < fh - 1; ++y)
                for (int x = 1; x < fw - 1; ++x)
                {
                    const uint8_t *c = s + y * fw + x;
                    if (!*c)
                        continue;
                    int p[9] = { c[-fw], c[-fw + 1], c[1], c[fw + 1], c[fw], c[fw - 1], c[-1], c[-fw - 1], c[-fw] };
                    int b = 0, a = 0;
                    for (int k = 0; k < 8; ++k)
                    {
                        b += p[k];
                        a += !p[k] && p[k + 1];
                    }
                    int keep = step == 0 ? (p[0] && p[2] && p[4]) || (p[2] && p[4] && p[6]) : (p[0] && p[2] && p[6]) || (p[0] && p[4] && p[6]);
                    mark[y * fw + x] = b >= 2 && b <= 6 && a == 1 && !keep;
                }
            for (int i = 0; i < fw * fh; ++i)
                if (mark[i])
                {
                    s[i] = 0;
                    mark[i] = 0;
                    changed = 1;
                }
        }
    }
    free(mark);
    free(integral);
    return s;
}

static const int around[8][2] = { { 0, -1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }, { 0, 1 }, { -1, 1 }, { -1, 0 }, { -1, -1 } };

/* Follows the skeleton from (x, y) through the neighbour in direction d for at most len pixels,
 * moving away from the pixel it came from where it can. */
static int trace(const uint8_t *s, int fw, int fh, int x, int y, int d, int len, int *ex, int *ey)
{
    int px = x, py = y, ppx = x, ppy = y, cx = x + around[d][0], cy = y + around[d][1], steps = 1;
    for (; steps < len; ++steps)
    {
        int next = -1;
        for (int pass = 0; pass < 2 && next < 0; ++pass)
            for (int k = 0; k < 8 && next < 0; ++k)
            {
                int nx = cx + around[k][0], ny = cy + around[k][1];
                int away = pass == 0 ? abs(nx - px) > 1 || abs(ny - py) > 1 : (nx != px || ny != py) && (nx != ppx || ny != ppy);
                if (nx > 0 && ny > 0 && nx < fw - 1 && ny < fh - 1 && s[ny * fw + nx] && away)
                    next = k;
            }
        if (next < 0)
            break;
        ppx = px;
        ppy = py;
        px = cx;
        py = cy;
        cx += around[next][0];
        cy += around[next][1];
    }
    *ex = cx;
    *ey = cy;
    return steps;
}

void fp_minutiae(const uint8_t *s, fp_frame f, fp_record *rec)
{
    int fw = fp_frame_width(f), fh = fp_frame_height(f);
    rec->nmin = 0;
    /* The frame's edge cuts the ridges: ends there are no minutiae. */
    for (int y = FP_EDGE; y < fh - FP_EDGE; ++y)
        for (int x = FP_EDGE; x < fw - FP_EDGE && rec->nmin < FP_MAX_MINUTIAE; ++x)
        {
            if (!s[y * fw + x])
                continue;
            /* Crossing number: each branch starts after a gap in the ring of neighbours. */
            int branches[8], cn = 0;
            for (int k = 0; k < 8; ++k)
            {
                int here = s[(y + around[k][1]) * fw + x + around[k][0]], next = s[(y + around[(k + 1) % 8][1]) * fw + x + around[(k + 1) % 8][0]];
                if (!here && next)
                    branches[cn++] = (k + 1) % 8;
            }
            if (cn != 1 && cn != 3)
                continue;
            double vx = 0, vy = 0;
            int shortest = 8;
            for (int b = 0; b < cn; ++b)
            {
                int ex, ey, steps = trace(s, fw, fh, x, y, branches[b], 8, &ex, &ey);
                double len = hypot(ex - x, ey - y);
                vx += (x - ex) / len;
                vy += (y - ey) / len;
                shortest = steps < shortest ? steps : shortest;
            }
            /* An ending points away from its ridge; a fork between its two tines. */
            if (cn == 3)
            {
                vx = -vx;
                vy = -vy;
            }
            if (shortest < 4)
                continue;
            fp_minutia m = { f.left + x, f.top + y, (int)lround(atan2(vy, vx) * 180.0 / PI + 360) % 360, cn == 1 ? FP_MIN_ENDING : FP_MIN_BIFURCATION };
            uint32_t i = 0;
            while (i < rec->nmin && (abs(rec->min[i].x - m.x) > 3 || abs(rec->min[i].y - m.y) > 3))
                ++i;
            if (i == rec->nmin)
                rec->min[rec->nmin++] = m;
        }
}

uint32_t fp_rel_points(const fp_record *rec)
{
    uint32_t n = 0;
    for (uint32_t i = 0; i < rec->nmin; ++i)
    {
        const fp_minutia *m = &rec->min[i];
        n += m->x - rec->frame.left > 2 * FP_BLOCK && rec->frame.right - m->x > 2 * FP_BLOCK && m->y - rec->frame.top > 2 * FP_BLOCK &&
             rec->frame.bottom - m->y > 2 * FP_BLOCK;
    }
    return n;
}

/* ---- matching ---- */

static int angle_difference(int a, int b)
{
    int d = abs(a - b) % 360;
    return d > 180 ? 360 - d : d;
}

int fp_match_minutiae(const fp_view *a, const fp_view *b, int speed, fp_pair *pairs, int *angle)
{
    int step = speed == FP_SPEED_LOW ? 1 : speed == FP_SPEED_FAST ? (a->n / 6 > 3 ? a->n / 6 : 3) : 2;
    int best = 0;
    fp_pair trial[FP_MAX_MINUTIAE];
    uint8_t used[FP_MAX_MINUTIAE];
    *angle = 0;
    for (uint32_t i = 0; i < a->n; i += step)
        for (uint32_t j = 0; j < b->n; ++j)
        {
            const fp_minutia *ai = &a->min[i], *bj = &b->min[j];
            if (ai->type != bj->type)
                continue;
            int rotation = bj->angle - ai->angle;
            double c = cos(rotation * PI / 180), s = sin(rotation * PI / 180);
            int count = 0;
            memset(used, 0, b->n);
            for (uint32_t k = 0; k < a->n; ++k)
            {
                double dx = a->min[k].x - ai->x, dy = a->min[k].y - ai->y;
                double tx = bj->x + c * dx - s * dy, ty = bj->y + s * dx + c * dy, nearest = 64;
                int found = -1;
                for (uint32_t l = 0; l < b->n; ++l)
                {
                    double d = (b->min[l].x - tx) * (b->min[l].x - tx) + (b->min[l].y - ty) * (b->min[l].y - ty);
                    if (!used[l] && b->min[l].type == a->min[k].type && d <= nearest &&
                        angle_difference(a->min[k].angle + rotation, b->min[l].angle) <= 30)
                    {
                        nearest = d;
                        found = (int)l;
                    }
                }
                if (found >= 0)
                {
                    used[found] = 1;
                    trial[count].m1 = (int16_t)k;
                    trial[count++].m2 = (int16_t)found;
                }
            }
            if (count > best)
            {
                best = count;
                if (pairs)
                    memcpy(pairs, trial, count * sizeof(fp_pair));
                *angle = (rotation + 540) % 360 - 180;
            }
        }
    return best;
}

uint8_t fp_score(int matched, const fp_view *a, const fp_view *b)
{
    return a->n + b->n == 0 ? 0 : (uint8_t)(200 * matched / (int)(a->n + b->n));
}

uint8_t fp_match_views(const fp_view *a, uint32_t na, const fp_view *b, uint32_t nb,
                       const fp_search_params *sp, int32_t *matched)
{
    double weighted = 0, weights = 0;
    int low = 100, high = 0, compared = 0, angle;
    *matched = 0;
    for (uint32_t i = 0; i < na; ++i)
        for (uint32_t j = 0; j < nb; ++j)
        {
            if (a[i].finger != b[j].finger && a[i].finger != 0 && b[j].finger != 0)
                continue;
            int m = fp_match_minutiae(&a[i], &b[j], sp->speed, NULL, &angle);
            int score = fp_score(m, &a[i], &b[j]);
            *matched += m;
            weighted += (double)score * (a[i].n + b[j].n);
            weights += a[i].n + b[j].n;
            low = score < low ? score : low;
            high = score > high ? score : high;
            ++compared;
        }
    if (!compared)
        return 0;
    if (sp->method == FP_SCORE_LOW)
        return (uint8_t)low;
    if (sp->method == FP_SCORE_HIGH)
        return (uint8_t)high;
    return weights > 0 ? (uint8_t)lround(weighted / weights) : 0;
}
