/*
 * Stand-in for the Windows DLLs (user32, kernel32, Msimg32 and the mouse hook ncehook) whose
 * calls the program reaches on this host. Mono sends them here through the <dllmap> lines of
 * NewConceptEnglish.exe.config. A DC is the graphics of a libgdiplus bitmap, which
 * Graphics.FromHdc accepts, so what is painted into it stays off screen.
 */
#include <stdint.h>
#include <time.h>

/* libgdiplus, which Mono's System.Drawing has already started */
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
extern int GdipGetImageGraphicsContext(void *image, void **graphics);
extern int GdipDeleteGraphics(void *graphics);
extern int GdipDisposeImage(void *image);

#define PIXEL_FORMAT_32BPP_ARGB 0x26200A
#define DC_WIDTH 800
#define DC_HEIGHT 600
#define MAX_DC 16

static struct { void *dc; void *bitmap; } s_dcs[MAX_DC];

/* Milliseconds since boot, wrapping like the 32-bit Windows count. */
uint32_t GetTickCount(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)(ts.tv_sec * 1000ULL + ts.tv_nsec / 1000000);
}

void *GetDC(void *hwnd)
{
    int i;
    void *bitmap = 0, *dc = 0;
    (void)hwnd;
    for (i = 0; i < MAX_DC && s_dcs[i].dc; i++)
        ;
    if (i == MAX_DC || GdipCreateBitmapFromScan0(DC_WIDTH, DC_HEIGHT, 0, PIXEL_FORMAT_32BPP_ARGB, 0, &bitmap) != 0)
        return 0;
    if (GdipGetImageGraphicsContext(bitmap, &dc) != 0) {
        GdipDisposeImage(bitmap);
        return 0;
    }
    s_dcs[i].dc = dc;
    s_dcs[i].bitmap = bitmap;
    return dc;
}

int ReleaseDC(void *hwnd, void *dc)
{
    int i;
    (void)hwnd;
    for (i = 0; i < MAX_DC; i++) {
        if (dc && s_dcs[i].dc == dc) {
            GdipDeleteGraphics(s_dcs[i].dc);
            GdipDisposeImage(s_dcs[i].bitmap);
            s_dcs[i].dc = s_dcs[i].bitmap = 0;
            return 1;
        }
    }
    return 0;
}

/* Copies nothing: there is no window surface to read from. */
int TransparentBlt(void *hdcDest, int xDest, int yDest, int wDest, int hDest, void *hdcSrc,
                   int xSrc, int ySrc, int wSrc, int hSrc, uint32_t crTransparent)
{
    return 0;
}

int GetScrollPos(void *hwnd, int nBar)
{
    return 0;
}

int SetScrollPos(void *hwnd, int nBar, int nPos, int bRedraw)
{
    return 0;
}

int PostMessage(void *hwnd, int msg, int wParam, int lParam)
{
    return 0;
}

/* Mono sends its own WM_MOUSE_ENTER (0x401) to the translation page, which reads it as the hook's
 * right-button message and asks where its browser is: no window rectangle is known here. */
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;

int GetWindowRect(void *hwnd, RECT *rc)
{
    return 0;
}

int PtInRect(const RECT *rc, POINT pt)
{
    return pt.x >= rc->left && pt.x < rc->right && pt.y >= rc->top && pt.y < rc->bottom;
}

/* The mouse hook installs nothing. */
void *SetMouseHookEx(void *hwndCallback)
{
    return 0;
}

void *UnsetMouseHookEx(void *hwndCallback)
{
    return 0;
}
