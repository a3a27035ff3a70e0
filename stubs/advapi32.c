/* Stand-in for advapi32's SetServiceStatus, which only Windows has: prints each reported state. */
#include <stdio.h>

struct service_status { int type, state, controls, exit_code, specific_exit_code, check_point, wait_hint; };

int SetServiceStatus(void *handle, struct service_status *status)
{
    fprintf(stderr, "SetServiceStatus: state %d\n", status->state);
    return 1;
}
