/*
 * Stand-in for the native fpSDK_TI library, which can't be had: it reads what a template written by
 * the fpSDK_IP stand-in holds. Not the real engine.
 */
#include "fpsdk.h"

FP_ALGORITHM_LIST(TI, "standin-ti-1")

/* TemplateInfoInternal of the C# side. */
typedef struct
{
    uint32_t finger, size, productId, majorVer, minorVer, spackNum, buildNum, quality, checkIntegral, points, relPoints;
    int32_t format, hasFrame, unpacked, hasPattern, pattern;
} fp_template_info;

static int finger_record(void *handle, const uint8_t *tmpl, int64_t index, const void *out, const fp_record **rec)
{
    if (!handle || !out)
        return FP_ERR_NULL;
    return fp_get_record(tmpl, index, rec);
}

FP_EXPORT int32_t getQuality(void *handle, const uint8_t *tmpl, int32_t index, uint8_t *quality)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, quality, &r);
    if (rc == FP_OK)
        *quality = (uint8_t)r->quality;
    return rc;
}

FP_EXPORT int32_t getTemplateInfo(void *handle, const uint8_t *tmpl, int32_t index, fp_template_info *info)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, info, &r);
    if (rc != FP_OK)
        return rc;
    const fp_header *h = (const fp_header *)tmpl;
    fp_template_info result = { r->finger, h->size, FP_PRODUCT_ID, 1, 0, 0, 1, r->quality, h->checksum, r->nmin, fp_rel_points(r),
                                (int32_t)h->format, 1, 1, 1, r->pattern };
    *info = result;
    return FP_OK;
}

FP_EXPORT int32_t getNFingers(void *handle, const uint8_t *tmpl, int32_t *nFingers)
{
    if (!handle || !nFingers)
        return FP_ERR_NULL;
    uint32_t count;
    int rc = fp_open(tmpl, NULL, &count);
    if (rc == FP_OK)
        *nFingers = (int32_t)count;
    return rc;
}

/* numMinutiae goes in as the capacity of the caller's array and comes back as the count written. */
FP_EXPORT int32_t getMinutiae(void *handle, const uint8_t *tmpl, uint32_t index, uint32_t *numMinutiae, fp_minutia *minutiae)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, numMinutiae && minutiae ? minutiae : NULL, &r);
    if (rc != FP_OK)
        return rc;
    if (*numMinutiae > r->nmin)
        *numMinutiae = r->nmin;
    memcpy(minutiae, r->min, *numMinutiae * sizeof(fp_minutia));
    return FP_OK;
}

FP_EXPORT int32_t getSingularity(void *handle, const uint8_t *tmpl, uint32_t index, uint32_t *numSingularity,
                                 fp_singularity *singularity, int32_t *pattern)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, numSingularity && singularity && pattern ? pattern : NULL, &r);
    if (rc != FP_OK)
        return rc;
    if (*numSingularity > r->nsing)
        *numSingularity = r->nsing;
    memcpy(singularity, r->sing, *numSingularity * sizeof(fp_singularity));
    *pattern = r->pattern;
    return FP_OK;
}

FP_EXPORT int32_t getArea(void *handle, const uint8_t *tmpl, uint32_t index, uint8_t *area)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, area, &r);
    if (rc == FP_OK)
        memcpy(area, fp_area(r), (size_t)fp_frame_width(r->frame) * fp_frame_height(r->frame));
    return rc;
}

FP_EXPORT int32_t getFrame(void *handle, const uint8_t *tmpl, uint32_t index, fp_frame *frame)
{
    const fp_record *r;
    int rc = finger_record(handle, tmpl, index, frame, &r);
    if (rc == FP_OK)
        *frame = r->frame;
    return rc;
}
