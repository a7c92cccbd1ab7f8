/*
 * Stand-in for the Windows shell's SHGetFileInfo (shell32.dll), for MCI under Mono on Linux,
 * where App.config maps "shell32.dll" to this library. It gives only what ucFolders asks for:
 * with SHGFI_ICON, hIcon gets a blank bitmap of the asked size, 16x16 for SHGFI_SMALLICON and
 * 32x32 otherwise. Under Mono an HICON is a libgdiplus GpBitmap, so the bitmap is made with
 * libgdiplus's GdipCreateBitmapFromScan0 and Icon.FromHandle takes it. DestroyIcon (user32.dll
 * on Windows, which App.config maps here too) frees such a bitmap with GdipDisposeImage.
 */
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

#define SHGFI_ICON 0x100
#define SHGFI_SMALLICON 0x1
#define PixelFormat32bppARGB 0x26200A

typedef struct
{
    void *hIcon;
    int32_t iIcon;
    uint32_t dwAttributes;
    /* szDisplayName and szTypeName follow; they are not filled. */
} SHFILEINFO;

typedef int (*GdipCreateBitmapFromScan0Fn)(int width, int height, int stride, int format,
                                           unsigned char *scan0, void **bitmap);
typedef int (*GdipDisposeImageFn)(void *image);

static void *gdiplus(const char *name)
{
    static void *library;
    if (library == NULL)
        library = dlopen("libgdiplus.so.0", RTLD_LAZY);
    return library != NULL ? dlsym(library, name) : NULL;
}

void *SHGetFileInfo(const void *path, uint32_t attributes, SHFILEINFO *info, uint32_t size,
                    uint32_t flags)
{
    static GdipCreateBitmapFromScan0Fn create;
    void *bitmap = NULL;
    int side = (flags & SHGFI_SMALLICON) ? 16 : 32;

    (void)path;
    (void)attributes;
    (void)size;
    if (info == NULL || !(flags & SHGFI_ICON))
        return NULL;
    if (create == NULL)
        create = (GdipCreateBitmapFromScan0Fn)gdiplus("GdipCreateBitmapFromScan0");
    if (create == NULL || create(side, side, 0, PixelFormat32bppARGB, NULL, &bitmap) != 0)
        return NULL;
    info->hIcon = bitmap;
    return (void *)1;
}

int DestroyIcon(void *icon)
{
    static GdipDisposeImageFn dispose;

    if (dispose == NULL)
        dispose = (GdipDisposeImageFn)gdiplus("GdipDisposeImage");
    return icon != NULL && dispose != NULL && dispose(icon) == 0;
}
