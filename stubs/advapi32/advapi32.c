/* Stand-in for the Windows service control manager calls of advapi32.dll that
 * DaldaVex.Services.MyServices makes (OpenSCManager, OpenService, StartService, ControlService,
 * QueryServiceStatus, CloseServiceHandle). Mono loads it for "advapi32.dll" as libadvapi32.so.
 * It keeps, in this process, the state of each service opened by name: StartService makes it
 * running, the stop control makes it stopped, QueryServiceStatus reports it. Nothing is started. */
#include <stdlib.h>
#include <string.h>

#define SERVICE_STOPPED 1
#define SERVICE_RUNNING 4
#define SERVICE_CONTROL_STOP 1

typedef struct {
    int dwServiceType, dwCurrentState, dwControlsAccepted, dwWin32ExitCode,
        dwServiceSpecificExitCode, dwCheckPoint, dwWaitHint;
} SERVICE_STATUS;

typedef struct service {
    char name[256];
    int state;
    struct service *next;
} service;

static service *services;
static int manager;

void *OpenSCManager(const char *machine, const char *database, int access) {
    return (machine == NULL || machine[0] == 0) ? &manager : NULL;
}

void *OpenService(void *scm, const char *name, int access) {
    service *s;
    if (scm != &manager || name == NULL) return NULL;
    for (s = services; s; s = s->next)
        if (strcmp(s->name, name) == 0) return s;
    s = calloc(1, sizeof(service));
    strncpy(s->name, name, sizeof(s->name) - 1);
    s->state = SERVICE_STOPPED;
    s->next = services;
    services = s;
    return s;
}

static void status_of(service *s, SERVICE_STATUS *status) {
    memset(status, 0, sizeof(*status));
    status->dwServiceType = 0x10; /* own process */
    status->dwCurrentState = s->state;
}

int StartService(void *handle, int argc, const char *argv) {
    service *s = handle;
    if (s == NULL || (void *)s == &manager || s->state == SERVICE_RUNNING) return 0;
    s->state = SERVICE_RUNNING;
    return 1;
}

int ControlService(void *handle, unsigned int control, SERVICE_STATUS *status) {
    service *s = handle;
    if (s == NULL || (void *)s == &manager) return 0;
    if (control == SERVICE_CONTROL_STOP) s->state = SERVICE_STOPPED;
    status_of(s, status);
    return 1;
}

int QueryServiceStatus(void *handle, SERVICE_STATUS *status) {
    if (handle == NULL || handle == &manager) return 0;
    status_of(handle, status);
    return 1;
}

int CloseServiceHandle(void *handle) {
    return handle != NULL;
}
