/* Stand-in for the plug-in's native framework: RunFramework says that it runs. */
#include <stdio.h>

void RunFramework(void)
{
    printf("Native framework runs.\n");
    fflush(stdout);
}
