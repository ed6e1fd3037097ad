/*
 * Stand-in for the native fpSDK_IP library, which can't be had: it turns binary PGM finger images
 * into templates with the common part in fpsdk_common.c, and slices and glues templates. Not the
 * real engine.
 */
#include "fpsdk.h"
#include <stdlib.h>

FP_ALGORITHM_LIST(IP, "standin-ip-1")

/* CaptureData and TemplateHolder of the C# side. */
typedef struct { uint32_t numFinger; const uint8_t *data; } fp_capture;
typedef struct { const uint8_t *pTemplate; uint32_t numFinger, size; uint8_t quality; } fp_holder;

typedef int (*fp_preprocessing_complete)(uint32_t index, fp_frame *frame);
typedef int (*fp_quality_check_complete)(uint32_t index, uint8_t quality);
typedef int (*fp_processing_complete)(uint32_t index, int32_t pattern, int32_t count, fp_singularity *singularities);
typedef int (*fp_skeleton_complete)(uint32_t index, uint8_t *skeleton, int32_t size);

static int process_finger(uint32_t index, const fp_capture *capture, int32_t maxw, int32_t maxh, fp_record **out,
                          fp_preprocessing_complete p1, fp_quality_check_complete p2, fp_processing_complete p3, fp_skeleton_complete p4)
{
    int w, h;
    const uint8_t *pix;
    fp_frame f;
    int rc = fp_read_pgm(capture->data, &w, &h, &pix);
    if (rc == FP_OK)
        rc = fp_find_frame(pix, w, h, maxw, maxh, &f);
    if (rc != FP_OK)
        return rc;
    if (p1 && !p1(index, &f))
        return FP_ERR_CALLBACK;
    uint8_t quality = fp_quality(pix, w, f);
    if (p2 && !p2(index, quality))
        return FP_ERR_CALLBACK;

    int fw = fp_frame_width(f), fh = fp_frame_height(f);
    fp_record *r = *out = calloc(1, sizeof(fp_record) + (size_t)fw * fh + 3);
    r->finger = capture->numFinger;
    r->quality = quality;
    r->frame = f;
    for (int y = 0; y < fh; ++y)
        memcpy((uint8_t *)fp_area(r) + (size_t)y * fw, pix + (size_t)(f.top + y) * w + f.left, fw);
    fp_singularities(pix, w, h, f, r);
    if (p3 && !p3(index, r->pattern, (int32_t)r->nsing, r->sing))
        return FP_ERR_CALLBACK;

    uint8_t *skeleton = fp_skeleton(pix, w, f);
    fp_minutiae(skeleton, f, r);
    /* A client that takes the skeleton frees it with freeSkeleton. */
    if (!p4)
        free(skeleton);
    else if (!p4(index, skeleton, fw * fh))
        return FP_ERR_CALLBACK;
    return FP_OK;
}

FP_EXPORT int32_t process(void *handle, int32_t numFingers, const fp_capture *data, uint8_t **tmpl, int32_t *size, uint8_t *quality,
                          int32_t maxWidth, int32_t maxHeight, fp_frame *resultingFrames, fp_preprocessing_complete p1,
                          fp_quality_check_complete p2, fp_processing_complete p3, fp_skeleton_complete p4)
{
    if (!handle || !tmpl || !size || !quality || (numFingers > 0 && !data))
        return FP_ERR_NULL;
    if (numFingers < 0 || numFingers > FP_MAX_FINGERS)
        return FP_ERR_SIZE;
    fp_record *recs[FP_MAX_FINGERS] = { 0 };
    uint8_t lowest = numFingers > 0 ? 100 : 0;
    int rc = FP_OK;
    for (int32_t i = 0; i < numFingers && rc == FP_OK; ++i)
    {
        rc = process_finger((uint32_t)i, &data[i], maxWidth, maxHeight, &recs[i], p1, p2, p3, p4);
        if (rc == FP_OK && recs[i]->quality < lowest)
            lowest = (uint8_t)recs[i]->quality;
        if (rc == FP_OK && resultingFrames)
            resultingFrames[i] = recs[i]->frame;
    }
    if (rc == FP_OK)
    {
        uint32_t total;
        *tmpl = fp_template_new((const fp_record *const *)recs, (uint32_t)numFingers, &total);
        *size = (int32_t)total;
        *quality = lowest;
    }
    for (int32_t i = 0; i < numFingers; ++i)
        free(recs[i]);
    return rc;
}

/* One block: the holders, then a single-finger template for each record. */
FP_EXPORT int32_t sliceTemplate(void *handle, const uint8_t *tmpl, fp_holder **sliced, uint32_t *numSliced)
{
    if (!handle || !sliced || !numSliced)
        return FP_ERR_NULL;
    const fp_record *recs[FP_MAX_FINGERS];
    uint32_t count;
    int rc = fp_open(tmpl, recs, &count);
    if (rc != FP_OK)
        return rc;
    size_t total = count * sizeof(fp_holder) + ((const fp_header *)tmpl)->size + count * sizeof(fp_header);
    fp_holder *holders = malloc(total ? total : 1);
    uint8_t *p = (uint8_t *)(holders + count);
    for (uint32_t i = 0; i < count; ++i)
    {
        const fp_record *r = recs[i];
        uint32_t size;
        uint8_t *single = fp_template_new(&r, 1, &size);
        memcpy(p, single, size);
        free(single);
        holders[i].pTemplate = p;
        holders[i].numFinger = r->finger;
        holders[i].size = size;
        holders[i].quality = (uint8_t)r->quality;
        p += size;
    }
    *sliced = holders;
    *numSliced = count;
    return FP_OK;
}

FP_EXPORT int32_t glueTemplates(void *handle, const fp_holder *templates, int32_t numTemplates, uint8_t **tmpl, uint32_t *size)
{
    if (!handle || !templates || !tmpl || !size)
        return FP_ERR_NULL;
    if (numTemplates < 1 || numTemplates > FP_MAX_FINGERS)
        return FP_ERR_SIZE;
    const fp_record *recs[FP_MAX_FINGERS], *part[FP_MAX_FINGERS];
    uint32_t count = 0, n;
    for (int32_t i = 0; i < numTemplates; ++i)
    {
        int rc = fp_open(templates[i].pTemplate, part, &n);
        if (rc != FP_OK)
            return rc;
        if (count + n > FP_MAX_FINGERS)
            return FP_ERR_SIZE;
        memcpy(recs + count, part, n * sizeof(part[0]));
        count += n;
    }
    if (count == 0)
        return FP_ERR_TEMPLATE;
    *tmpl = fp_template_new(recs, count, size);
    return FP_OK;
}

FP_EXPORT void freeTemplate(void *handle, void *tmpl) { (void)handle; free(tmpl); }
FP_EXPORT void freeSkeleton(void *handle, void *skeleton) { (void)handle; free(skeleton); }
FP_EXPORT void freeHolder(void *handle, void *holder) { (void)handle; free(holder); }
