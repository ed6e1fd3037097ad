/*
 * Stand-in for the native fpSDK_MA library, which can't be had: it matches templates written by the
 * fpSDK_IP stand-in with the minutiae matcher of fpsdk_common.c. Not the real engine.
 */
#include "fpsdk.h"
#include <stdlib.h>

FP_ALGORITHM_LIST(MA, "standin-ma-1")

/* MatchResultInternal of the C# side, with no padding. */
#pragma pack(push, 1)
typedef struct
{
    int32_t finger1, finger2;
    uint8_t similarity;
    uint32_t numPairs;
    fp_pair pairs[FP_MAX_MINUTIAE];
    int32_t x1, y1, x2, y2;
    int32_t angle;
} fp_match_result;
#pragma pack(pop)

static int match_templates(const uint8_t *t1, const uint8_t *t2, const fp_search_params *sp, uint8_t *similarity, int32_t *numMatched)
{
    fp_view a[FP_MAX_FINGERS], b[FP_MAX_FINGERS];
    uint32_t na, nb;
    if (!sp || !similarity || !numMatched)
        return FP_ERR_NULL;
    int rc = fp_views(t1, a, &na);
    if (rc == FP_OK)
        rc = fp_views(t2, b, &nb);
    if (rc == FP_OK)
        *similarity = fp_match_views(a, na, b, nb, sp, numMatched);
    return rc;
}

FP_EXPORT int32_t match(void *handle, const uint8_t *t1, const uint8_t *t2, const fp_search_params *sp, uint8_t *similarity, int32_t *numMatched)
{
    return handle ? match_templates(t1, t2, sp, similarity, numMatched) : FP_ERR_NULL;
}

FP_EXPORT int32_t detailedMatch(void *handle, const uint8_t *t1, uint32_t finger1, const uint8_t *t2, uint32_t finger2,
                                const fp_search_params *sp, uint8_t *similarity, fp_match_result *result)
{
    const fp_record *r1, *r2;
    if (!handle || !sp || !similarity || !result)
        return FP_ERR_NULL;
    int rc = fp_get_record(t1, finger1, &r1);
    if (rc == FP_OK)
        rc = fp_get_record(t2, finger2, &r2);
    if (rc != FP_OK)
        return rc;
    fp_view a = { r1->finger, r1->nmin, r1->min }, b = { r2->finger, r2->nmin, r2->min };
    int angle, matched = fp_match_minutiae(&a, &b, sp->speed, result->pairs, &angle);
    result->finger1 = (int32_t)r1->finger;
    result->finger2 = (int32_t)r2->finger;
    result->similarity = *similarity = fp_score(matched, &a, &b);
    result->numPairs = (uint32_t)matched;
    result->x1 = (r1->frame.left + r1->frame.right) / 2;
    result->y1 = (r1->frame.top + r1->frame.bottom) / 2;
    result->x2 = (r2->frame.left + r2->frame.right) / 2;
    result->y2 = (r2->frame.top + r2->frame.bottom) / 2;
    result->angle = angle;
    return FP_OK;
}

/* Keeps a copy of the template in the handle for matchEx. */
FP_EXPORT int32_t loadTemplate(void *handle, const uint8_t *tmpl)
{
    if (!handle)
        return FP_ERR_NULL;
    int rc = fp_open(tmpl, NULL, NULL);
    if (rc != FP_OK)
        return rc;
    fp_handle *h = handle;
    free(h->loaded);
    h->loaded = malloc(((const fp_header *)tmpl)->size);
    memcpy(h->loaded, tmpl, ((const fp_header *)tmpl)->size);
    return FP_OK;
}

FP_EXPORT int32_t matchEx(void *handle, const uint8_t *t2, const fp_search_params *sp, uint8_t *similarity, int32_t *numMatched)
{
    if (!handle)
        return FP_ERR_NULL;
    if (!((fp_handle *)handle)->loaded)
        return FP_ERR_NOT_LOADED;
    return match_templates(((fp_handle *)handle)->loaded, t2, sp, similarity, numMatched);
}
