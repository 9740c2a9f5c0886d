/*
 * Stand-in for the four kernel32.dll named-pipe calls of PipeServer.Server (CreateNamedPipe,
 * ConnectNamedPipe, DisconnectNamedPipe, GetLastError), which Windows has and this machine lacks.
 * Mono sends the server's DllImports here (dllmap in S3Transfer.exe.config). The pipe
 * \\.\pipe\NAME is a Unix-domain socket at /tmp/NAME. The handle returned is a file descriptor
 * that Mono itself opened (so that the server's FileStream accepts it); ConnectNamedPipe waits
 * for a client and puts the connected socket on that descriptor.
 */
#include <errno.h>
#include <stdio.h>
#include <stdint.h>
#include <string.h>
#include <unistd.h>
#include <sys/socket.h>
#include <sys/un.h>

/* The few calls of Mono's embedding API that open a file through the runtime. */
typedef void MonoObject;
extern void *mono_get_root_domain(void);
extern void *mono_thread_attach(void *domain);
extern void *mono_get_corlib(void);
extern void *mono_method_desc_new(const char *name, int include_namespace);
extern void *mono_method_desc_search_in_image(void *desc, void *image);
extern MonoObject *mono_runtime_invoke(void *method, void *obj, void **params, MonoObject **exc);
extern void *mono_string_new(void *domain, const char *text);
extern uint32_t mono_gchandle_new(MonoObject *obj, int pinned);
extern void *mono_object_unbox(MonoObject *obj);
extern void *mono_threads_enter_gc_unsafe_region(void **stackdata);
extern void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

static int last_error;
static int listener = -1;
static char listener_path[108];

static const char *pipe_path(const char *name, char *out, size_t size)
{
    const char *slash = strrchr(name, '\\');
    snprintf(out, size, "/tmp/%s", slash ? slash + 1 : name);
    return out;
}

/* A descriptor opened by Mono on /dev/null. Its stream and handle are kept alive and never
   finalized, so that nothing but the server closes the descriptor. */
static intptr_t runtime_opened_descriptor(void)
{
    void *domain = mono_get_root_domain();
    mono_thread_attach(domain);
    void *corlib = mono_get_corlib();
    void *open = mono_method_desc_search_in_image(mono_method_desc_new(
        "System.IO.File:Open(string,System.IO.FileMode,System.IO.FileAccess,System.IO.FileShare)", 1), corlib);
    void *handle = mono_method_desc_search_in_image(mono_method_desc_new(
        "System.IO.FileStream:get_Handle()", 1), corlib);
    void *safeHandle = mono_method_desc_search_in_image(mono_method_desc_new(
        "System.IO.FileStream:get_SafeFileHandle()", 1), corlib);
    void *keep = mono_method_desc_search_in_image(mono_method_desc_new(
        "System.GC:SuppressFinalize(object)", 1), corlib);
    /* Shared, so that the next instance's open is not refused while this one is in use. */
    int mode = 3 /* FileMode.Open */, access = 3 /* FileAccess.ReadWrite */, share = 3 /* ReadWrite */;
    void *args[4] = { mono_string_new(domain, "/dev/null"), &mode, &access, &share };
    MonoObject *exc = NULL;
    MonoObject *stream = mono_runtime_invoke(open, NULL, args, &exc);
    if (exc || !stream)
        return -1;
    void *safe[1] = { mono_runtime_invoke(safeHandle, stream, NULL, &exc) };
    void *self[1] = { stream };
    mono_runtime_invoke(keep, NULL, self, &exc);
    mono_runtime_invoke(keep, NULL, safe, &exc);
    mono_gchandle_new(stream, 0);
    MonoObject *boxed = mono_runtime_invoke(handle, stream, NULL, &exc);
    return exc ? -1 : *(intptr_t *)mono_object_unbox(boxed);
}

/* The server's call arrives in GC-safe mode: the runtime is entered in GC-unsafe mode. */
static intptr_t mono_opened_descriptor(void)
{
    void *stackdata;
    void *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    intptr_t fd = runtime_opened_descriptor();
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return fd;
}

intptr_t CreateNamedPipe(const char *name, uint32_t openMode, uint32_t pipeMode, uint32_t maxInstances,
                         uint32_t outSize, uint32_t inSize, uint32_t timeout, void *security)
{
    char path[108];
    pipe_path(name, path, sizeof path);
    if (listener < 0 || strcmp(path, listener_path) != 0)
    {
        struct sockaddr_un addr = { .sun_family = AF_UNIX };
        memcpy(addr.sun_path, path, sizeof addr.sun_path);
        unlink(path);
        listener = socket(AF_UNIX, SOCK_STREAM, 0);
        if (listener < 0 || bind(listener, (struct sockaddr *)&addr, sizeof addr) < 0
            || listen(listener, (int)maxInstances) < 0)
        {
            last_error = errno;
            listener = -1;
            return -1;
        }
        strcpy(listener_path, path);
    }
    intptr_t fd = mono_opened_descriptor();
    if (fd < 0)
        last_error = EBADF;
    return fd;
}

int ConnectNamedPipe(intptr_t pipe, void *overlapped)
{
    int client = accept(listener, NULL, NULL);
    if (client < 0 || dup2(client, (int)pipe) < 0)
    {
        last_error = errno;
        return 0;
    }
    close(client);
    return 1;
}

int DisconnectNamedPipe(intptr_t pipe)
{
    return shutdown((int)pipe, SHUT_RDWR) == 0;
}

int GetLastError(void)
{
    return last_error;
}
