/* Plain stand-in for the Windows host's user32.dll, so that MainForm runs under Mono on Linux.
   MainForm's header calls these two to drag the borderless window; here they do nothing and
   report success. Built into libuser32.so, which Mono finds on LD_LIBRARY_PATH. */

int ReleaseCapture(void)
{
    return 1;
}

int SendMessage(void *hWnd, int msg, int wParam, int lParam)
{
    return 0;
}
