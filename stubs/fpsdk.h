/*
 * Stand-in for the native fpSDK libraries (fpSDK_IP, fpSDK_TI, fpSDK_MA, fpSDK_ACC), which can't be
 * had: a plain fingerprint pipeline on binary PGM images, not the real engine. This header is the
 * common part that all four libraries include: status codes, the template format, the structs that
 * the C# wrappers marshal, and the shared image, feature and matching code of fpsdk_common.c.
 */
#ifndef FPSDK_H
#define FPSDK_H

#include <stddef.h>
#include <stdint.h>
#include <string.h>

#define FP_EXPORT __attribute__((visibility("default")))

/* Status: 0 is success, each kind of failure its own negative code. */
enum
{
    FP_OK = 0,
    FP_ERR_NULL = -2,         /* a null argument */
    FP_ERR_IMAGE = -3,        /* an image it can't read */
    FP_ERR_TEMPLATE = -4,     /* bytes that are no template */
    FP_ERR_INDEX = -5,        /* finger or algorithm index out of range */
    FP_ERR_CALLBACK = -6,     /* a callback returned false */
    FP_ERR_SIZE = -7,         /* a buffer or gallery too large */
    FP_ERR_NOT_LOADED = -8    /* matchEx before loadTemplate */
};

#define FP_MAX_MINUTIAE 256
#define FP_MAX_SINGULARITIES 16
#define FP_MAX_FINGERS 62
#define FP_BLOCK 8
#define FP_EDGE 6

/* SingularityType, MinutiaeType and PatternType of the C# side. */
enum { FP_SING_WHORL = 1, FP_SING_LOOP = 2, FP_SING_DELTA = 8 };
enum { FP_MIN_BIFURCATION = 0, FP_MIN_ENDING = 1 };
enum
{
    FP_ARCH = 1, FP_TENTED_ARCH = 2, FP_RIGHT_LOOP = 4, FP_RIGHT_LOOP_UNKNOWN = 8,
    FP_LEFT_LOOP = 16, FP_LEFT_LOOP_UNKNOWN = 32, FP_WHORL = 64, FP_WHORL_UNKNOWN = 128
};
/* SearchSpeed and CumulativeScoreMethod. */
enum { FP_SPEED_LOW = 0, FP_SPEED_NORMAL = 1, FP_SPEED_FAST = 2 };
enum { FP_SCORE_WEIGHTED = 0, FP_SCORE_LOW = 1, FP_SCORE_HIGH = 2 };

/* Minutiae, Singularity, FrameInternal (inclusive Right and Bottom), SearchParams. */
typedef struct { int32_t x, y, angle, type; } fp_minutia;
typedef struct { int32_t x, y, type; } fp_singularity;
typedef struct { int32_t left, right, top, bottom; } fp_frame;
typedef struct { int32_t speed, method; } fp_search_params;

/* Template: a header, then one record per finger, each followed by its frame's grey pixels
 * padded to 4 bytes. The checksum covers everything after the header. */
#define FP_MAGIC 0x54504653u
#define FP_FORMAT 2 /* TemplateFormat_v3 */
#define FP_PRODUCT_ID 0x5354
typedef struct { uint32_t magic, format, size, checksum, count; } fp_header;
typedef struct
{
    uint32_t finger, quality;
    fp_frame frame;
    int32_t pattern;
    uint32_t nsing, nmin;
    fp_singularity sing[FP_MAX_SINGULARITIES];
    fp_minutia min[FP_MAX_MINUTIAE];
} fp_record;

/* One finger's minutiae, as the matcher sees them. */
typedef struct { uint32_t finger, n; const fp_minutia *min; } fp_view;

#pragma pack(push, 1)
typedef struct { int16_t m1, m2; } fp_pair;
#pragma pack(pop)

static inline int fp_frame_width(fp_frame f) { return f.right - f.left + 1; }
static inline int fp_frame_height(fp_frame f) { return f.bottom - f.top + 1; }
static inline const uint8_t *fp_area(const fp_record *r) { return (const uint8_t *)(r + 1); }

uint32_t fp_checksum(const uint8_t *data, size_t size);
size_t fp_record_size(const fp_record *r);
int fp_open(const uint8_t *t, const fp_record **recs, uint32_t *count);
int fp_get_record(const uint8_t *t, int64_t index, const fp_record **rec);
uint8_t *fp_template_new(const fp_record *const *recs, uint32_t count, uint32_t *size);
int fp_views(const uint8_t *t, fp_view *views, uint32_t *count);

int fp_read_pgm(const uint8_t *data, int *width, int *height, const uint8_t **pixels);
int fp_find_frame(const uint8_t *pix, int w, int h, int maxw, int maxh, fp_frame *frame);
uint8_t fp_quality(const uint8_t *pix, int w, fp_frame f);
void fp_singularities(const uint8_t *pix, int w, int h, fp_frame f, fp_record *rec);
uint8_t *fp_skeleton(const uint8_t *pix, int w, fp_frame f);
void fp_minutiae(const uint8_t *skel, fp_frame f, fp_record *rec);
uint32_t fp_rel_points(const fp_record *rec);

int fp_match_minutiae(const fp_view *a, const fp_view *b, int speed, fp_pair *pairs, int *angle);
uint8_t fp_score(int matched, const fp_view *a, const fp_view *b);
uint8_t fp_match_views(const fp_view *a, uint32_t na, const fp_view *b, uint32_t nb,
                       const fp_search_params *sp, int32_t *matched);

/* The handle of a module: the template that loadTemplate keeps, and the gallery limit of ACC. */
typedef struct { uint8_t *loaded; int32_t maxgallery; } fp_handle;

void *fp_init(const char *algorithm, const char *own);
void fp_close(void *handle);
int fp_copy_id(const char *id, char *buffer, uint32_t *length);

/* The algorithm list of a module: one ID of its own, which is also the default. */
#define FP_ALGORITHM_LIST(SUFFIX, ID) \
    FP_EXPORT int32_t getAlgorithmCount_##SUFFIX(uint32_t *count) \
    { \
        if (!count) return FP_ERR_NULL; \
        *count = 1; \
        return FP_OK; \
    } \
    FP_EXPORT int32_t getAlgorithm_##SUFFIX(uint32_t index, char *algorithm, uint32_t *length) \
    { \
        return index != 0 ? FP_ERR_INDEX : fp_copy_id(ID, algorithm, length); \
    } \
    FP_EXPORT int32_t getDefaultAlgorithm_##SUFFIX(char *algorithm, uint32_t *length) \
    { \
        return fp_copy_id(ID, algorithm, length); \
    } \
    FP_EXPORT void *initSDK_##SUFFIX(const char *algorithm) { return fp_init(algorithm, ID); } \
    FP_EXPORT void closeSDK_##SUFFIX(void *handle) { fp_close(handle); }

#endif
