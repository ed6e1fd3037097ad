/*
 * Stand-in for the native fpSDK_ACC library, which can't be had: it builds compact accelerator
 * templates (the minutiae of each finger) and searches a gallery of them with the matcher of
 * fpsdk_common.c. Threads are ignored. Not the real engine.
 */
#include "fpsdk.h"
#include <stdlib.h>

/* An accelerator template: the header, then for each finger its number, its minutiae count and its
 * minutiae. The checksum covers everything after the header. */
#define ACC_MAGIC 0x43434153u
typedef struct { uint32_t magic, size, checksum, count; } acc_header;
typedef struct { uint32_t finger, nmin; } acc_record;
typedef struct { int32_t index, score; } acc_rl;

/* Reads the fingers of an accelerator template; 0 when it is not one. */
static int acc_views(const uint8_t *acc, int fullCheck, fp_view *views, uint32_t *count)
{
    const acc_header *h = (const acc_header *)acc;
    if (h->magic != ACC_MAGIC || h->size < sizeof(acc_header) || h->count > FP_MAX_FINGERS)
        return 0;
    if (fullCheck && fp_checksum(acc + sizeof(acc_header), h->size - sizeof(acc_header)) != h->checksum)
        return 0;
    size_t offset = sizeof(acc_header);
    for (uint32_t i = 0; i < h->count; ++i)
    {
        const acc_record *r = (const acc_record *)(acc + offset);
        if (offset + sizeof(acc_record) > h->size || r->nmin > FP_MAX_MINUTIAE)
            return 0;
        views[i].finger = r->finger;
        views[i].n = r->nmin;
        views[i].min = (const fp_minutia *)(r + 1);
        offset += sizeof(acc_record) + r->nmin * sizeof(fp_minutia);
    }
    *count = h->count;
    return offset == h->size;
}

FP_EXPORT void *initSDK_ACC(int32_t maxgallery, int32_t threads)
{
    (void)threads;
    if (maxgallery < 0)
        return NULL;
    fp_handle *h = calloc(1, sizeof(fp_handle));
    h->maxgallery = maxgallery;
    return h;
}

FP_EXPORT void closeSDK_ACC(void *handle) { fp_close(handle); }

FP_EXPORT int32_t build(void *handle, const uint8_t *tmpl, uint8_t **accTemplate, int32_t *size)
{
    fp_view views[FP_MAX_FINGERS];
    uint32_t count;
    if (!handle || !accTemplate || !size)
        return FP_ERR_NULL;
    int rc = fp_views(tmpl, views, &count);
    if (rc != FP_OK)
        return rc;
    size_t total = sizeof(acc_header);
    for (uint32_t i = 0; i < count; ++i)
        total += sizeof(acc_record) + views[i].n * sizeof(fp_minutia);
    uint8_t *acc = malloc(total), *p = acc + sizeof(acc_header);
    for (uint32_t i = 0; i < count; ++i)
    {
        acc_record r = { views[i].finger, views[i].n };
        memcpy(p, &r, sizeof r);
        memcpy(p + sizeof r, views[i].min, r.nmin * sizeof(fp_minutia));
        p += sizeof r + r.nmin * sizeof(fp_minutia);
    }
    acc_header h = { ACC_MAGIC, (uint32_t)total, fp_checksum(acc + sizeof(acc_header), total - sizeof(acc_header)), count };
    memcpy(acc, &h, sizeof h);
    *accTemplate = acc;
    *size = (int32_t)total;
    return FP_OK;
}

FP_EXPORT int32_t validate(void *handle, const uint8_t *accTemplate, uint8_t fullCheck, uint8_t *result)
{
    fp_view views[FP_MAX_FINGERS];
    uint32_t count;
    if (!handle || !accTemplate || !result)
        return FP_ERR_NULL;
    *result = (uint8_t)acc_views(accTemplate, fullCheck, views, &count);
    return FP_OK;
}

FP_EXPORT int32_t allocateAccelerator(void *handle, int32_t size, void **accTemplate)
{
    if (!handle || !accTemplate)
        return FP_ERR_NULL;
    if (size < 1 || size > (1 << 26))
        return FP_ERR_SIZE;
    *accTemplate = malloc((size_t)size);
    return FP_OK;
}

FP_EXPORT void freeAccelerator(void *handle, void *accTemplate) { (void)handle; free(accTemplate); }

static int by_score(const void *a, const void *b)
{
    const acc_rl *x = a, *y = b;
    return x->score != y->score ? y->score - x->score : x->index - y->index;
}

FP_EXPORT int32_t identify(void *handle, const fp_search_params *sp, const uint8_t *tmpl, const uint8_t *const *gallery,
                           int32_t gallerySize, acc_rl *results, int32_t *rlSize)
{
    fp_view probe[FP_MAX_FINGERS], candidate[FP_MAX_FINGERS];
    uint32_t np, nc;
    int32_t matched;
    if (!handle || !sp || (!gallery && gallerySize > 0) || !results || !rlSize)
        return FP_ERR_NULL;
    if (gallerySize < 0 || gallerySize > ((fp_handle *)handle)->maxgallery)
        return FP_ERR_SIZE;
    int rc = fp_views(tmpl, probe, &np);
    if (rc != FP_OK)
        return rc;
    acc_rl *all = malloc((gallerySize + 1) * sizeof(acc_rl));
    for (int32_t g = 0; g < gallerySize && rc == FP_OK; ++g)
    {
        if (!gallery[g] || !acc_views(gallery[g], 0, candidate, &nc))
            rc = FP_ERR_TEMPLATE;
        else
        {
            all[g].index = g;
            all[g].score = fp_match_views(probe, np, candidate, nc, sp, &matched);
        }
    }
    if (rc == FP_OK)
    {
        qsort(all, (size_t)gallerySize, sizeof(acc_rl), by_score);
        if (*rlSize > gallerySize)
            *rlSize = gallerySize;
        if (*rlSize < 0)
            *rlSize = 0;
        memcpy(results, all, (size_t)*rlSize * sizeof(acc_rl));
    }
    free(all);
    return rc;
}
