/* Stand-in for Windows' user32.dll, built into user32.dll.so for Linux: a desktop with no
   windows. Thread hooks are kept until removed; as no window is ever activated, no hook
   procedure is called. A handle is no window: it has no window procedure, parent, children
   or text, and a message sent to it is not handled. Only the functions that RvBatchTransmit
   calls. */
#include <stdint.h>

#define MAX_HOOKS 64

typedef intptr_t (*HookProc)(int code, intptr_t wParam, intptr_t lParam);

static HookProc hooks[MAX_HOOKS];

intptr_t SetWindowsHookEx(int idHook, HookProc proc, intptr_t module, uint32_t threadId)
{
    for (int i = 0; i < MAX_HOOKS; i++)
        if (!hooks[i]) { hooks[i] = proc; return i + 1; }
    return 0;
}

intptr_t UnhookWindowsHookEx(intptr_t hook)
{
    if (hook < 1 || hook > MAX_HOOKS || !hooks[hook - 1]) return 0;
    hooks[hook - 1] = 0;
    return 1;
}

intptr_t CallNextHookEx(intptr_t hook, int code, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

typedef intptr_t (*WindowProc)(intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam);

intptr_t SetWindowLong(intptr_t hWnd, int index, intptr_t newLong)
{
    return 0;
}

intptr_t CallWindowProc(WindowProc previous, intptr_t hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{
    return previous ? previous(hWnd, msg, wParam, lParam) : 0;
}

int EnumChildWindows(intptr_t parent, void *enumProc, int lParam)
{
    return 0;
}

int GetWindowText(intptr_t hWnd, uint16_t *text, int count)
{
    if (text && count > 0) text[0] = 0;
    return 0;
}

intptr_t GetParent(intptr_t hWnd)
{
    return 0;
}

int SendMessage(intptr_t hWnd, uint32_t msg, int wParam, int lParam)
{
    return 0;
}
