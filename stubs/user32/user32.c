/* Stand-in for Windows' user32 library: ClipCursor, which GameSettings calls in a build when full screen; there is no cursor to clip here. */
int ClipCursor(const void *rect)
{
	return 1;
}
