/* Stand-in for User32.dll, which Mono cannot load: only ShowScrollBar, which MTModsTree calls on
   every layout. There is no native scroll bar to show or hide under Mono's own controls, so it
   reports success. Built by the GUI project's build as libUser32.so beside the exe. */
int ShowScrollBar(void *hWnd, int wBar, int bShow)
{
	return 1;
}
