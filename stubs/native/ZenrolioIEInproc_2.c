/* Stand-in for the in-process hook library ZenrolioIEInproc_2.dll: there is nothing here to hook. */
void InstallHooks(void)
{
}

void RemoveHooks(void)
{
}
