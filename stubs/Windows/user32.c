/* Stand-in for Windows' user32.dll, built into user32.dll.so for Linux: a desktop with no
   windows. Thread hooks are kept until removed; as no window is ever activated, no hook
   procedure is called. Only the functions that RvBatchTransmit's jobs reach. */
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
