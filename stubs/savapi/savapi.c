/*
 * Stand-in for the native scan engine library "savapi" (libsavapi.so), written for this
 * project from the calls that SavapiNET's NativeMethods makes. It does the engine's work on
 * its own small scale:
 * - Signatures come from the file savapi.vdf in the VDF folder given at initialize (and at a
 *   reload). Its lines: "VDF <major>.<minor>.<build>.<revision>" once, then
 *   "<malware name> <malware type> <signature bytes in hex>"; '#' starts a comment line.
 *   A file that holds the bytes of a signature is infected with that malware.
 * - An instance scans a file, or a folder with its subfolders (only the names matching a
 *   pattern, when one is given), and reports each file through the callback registered on
 *   it; an abort ends its scan. It keeps the options set on it and answers them back.
 * - The malware names file lists the names of the loaded signatures. The key-expiry option
 *   answers an error: no licence key is made here.
 * - On-access: the instances are made through the caller's init callback; while started, the
 *   folders named by the environment variable SAVAPI_OA_WATCH (separated by ':') are watched
 *   with inotify, and each file written there is scanned through one of those instances,
 *   which is then asked to allow or deny it. ExtensionsList and ExceptedFiles are honoured.
 * - Messages go to the log callback at the level set. Strings cross as UTF-8; '\' is taken
 *   as a path separator.
 */
#define _GNU_SOURCE
#include <dirent.h>
#include <errno.h>
#include <fnmatch.h>
#include <limits.h>
#include <poll.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/inotify.h>
#include <sys/stat.h>
#include <unistd.h>

enum status { SUCCESS, BUSY, INVALID_PARAMETER, NOT_INITIALIZED, ALREADY_INITIALIZED, VDF_NOT_FOUND,
              FILE_OPEN_FAILED, SCAN_ABORTED, OPTION_NOT_SUPPORTED, KEY_FILE_NOT_VALID, NOT_FOUND };
enum log_level { LOG_NONE, LOG_ERROR, LOG_WARNING, LOG_INFO, LOG_DEBUG };
enum callback_type { CB_PRE_SCAN = 1, CB_FILE_STATUS, CB_ERROR, CB_OA_FILE_RESULT };
enum { OPTION_COUNT = 32, OPT_MALWARE_NAMES_FILE = 20, OPT_EXPIRE = 21 };
enum { OA_OPTION_COUNT = 8, OA_EXTENSIONS_LIST = 4, OA_EXCEPTED_FILES = 5 };
enum { ACTION_ALLOW, ACTION_DENY };

typedef struct { unsigned major, minor, build_major, build_minor; } savapi_version;
typedef struct { unsigned program_type, api_major, api_minor; const char *engine_dir, *vdf_dir, *key_file; } global_init;
typedef struct { int scan_mode; const char *library_path, *certificate_path; unsigned blackout_retries, blackout_timeout; } apc_init;
typedef struct { unsigned scm_pending_time, threads_number; } oa_init;
typedef struct { const char *name; unsigned level; int type; } file_details;
typedef struct { file_details file; int scan_answer; const char *malware_name, *malware_type, *malware_message; } file_status;
typedef struct { file_details file; int code; } scan_error;

typedef void (*log_callback)(int level, const char *message, intptr_t user_data);
typedef int (*scan_callback)(int type, void *data);
typedef int (*oa_instance_callback)(void *instance);

typedef struct { char *name, *type; unsigned char *bytes; size_t length; } signature;
typedef struct { int refs; savapi_version vdf; signature *sigs; size_t count; } engine;
typedef struct { engine *eng; scan_callback callback; volatile int abort; char *options[OPTION_COUNT]; } instance;

static pthread_mutex_t lock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
static log_callback log_cb;
static int log_level = LOG_ERROR;
static intptr_t log_user;
static engine *current; /* NULL while not initialized */
static char vdf_dir[PATH_MAX];
static char names_file[PATH_MAX];
static int apc_initialized;

static int oa_initialized;
static unsigned oa_threads, oa_count, oa_next;
static instance **oa_instances;
static oa_instance_callback oa_uninit;
static char *oa_options[OA_OPTION_COUNT];
static pthread_t watcher;
static volatile int watching;

static void log_msg(int level, const char *format, ...)
{
    char text[2048];
    va_list args;
    if (!log_cb || level > log_level) return;
    va_start(args, format);
    vsnprintf(text, sizeof text, format, args);
    va_end(args);
    log_cb(level, text, log_user);
}

static char *to_slashes(char *path)
{
    char *p;
    for (p = path; *p; p++)
        if (*p == '\\') *p = '/';
    return path;
}

static char *copy_path(const char *path)
{
    return to_slashes(strdup(path));
}

static int hex_value(char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return 0;
}

/* Called with the lock held, or on an engine nobody else holds yet. */
static void engine_release(engine *e)
{
    size_t i;
    if (!e || --e->refs > 0) return;
    for (i = 0; i < e->count; i++) {
        free(e->sigs[i].name);
        free(e->sigs[i].type);
        free(e->sigs[i].bytes);
    }
    free(e->sigs);
    free(e);
}

static int engine_load(const char *dir, engine **loaded)
{
    char line[8192], name[256], type[256], hex[8192];
    char *path = malloc(strlen(dir) + 16);
    int has_version = 0;
    engine *e;
    FILE *f;

    sprintf(path, "%s/savapi.vdf", dir);
    f = fopen(to_slashes(path), "r");
    if (!f) {
        log_msg(LOG_ERROR, "no signature file %s", path);
        free(path);
        return VDF_NOT_FOUND;
    }
    e = calloc(1, sizeof *e);
    e->refs = 1;
    while (fgets(line, sizeof line, f)) {
        size_t i, length;
        if (line[0] == '#') continue;
        if (sscanf(line, "VDF %u.%u.%u.%u", &e->vdf.major, &e->vdf.minor, &e->vdf.build_major, &e->vdf.build_minor) == 4) {
            has_version = 1;
            continue;
        }
        if (sscanf(line, "%255s %255s %8191s", name, type, hex) != 3 || (length = strlen(hex) / 2) == 0) continue;
        e->sigs = realloc(e->sigs, (e->count + 1) * sizeof *e->sigs);
        e->sigs[e->count] = (signature){ strdup(name), strdup(type), malloc(length), length };
        for (i = 0; i < length; i++)
            e->sigs[e->count].bytes[i] = (unsigned char)(hex_value(hex[2 * i]) * 16 + hex_value(hex[2 * i + 1]));
        e->count++;
    }
    fclose(f);
    if (!has_version) {
        log_msg(LOG_ERROR, "signature file %s has no VDF version", path);
        engine_release(e);
        free(path);
        return VDF_NOT_FOUND;
    }
    log_msg(LOG_INFO, "VDF %u.%u.%u.%u loaded from %s: %zu signatures", e->vdf.major, e->vdf.minor,
            e->vdf.build_major, e->vdf.build_minor, path, e->count);
    free(path);
    *loaded = e;
    return SUCCESS;
}

/* Makes a newly loaded engine the current one; the on-access instances, which belong to the
 * engine, move to it at once. Instances of callers keep theirs until they are renewed. */
static void engine_swap(engine *e)
{
    unsigned i;
    pthread_mutex_lock(&lock);
    engine_release(current);
    current = e;
    for (i = 0; i < oa_count; i++) {
        engine_release(oa_instances[i]->eng);
        oa_instances[i]->eng = e;
        e->refs++;
    }
    pthread_mutex_unlock(&lock);
}

static int callback(instance *inst, int type, void *data)
{
    return inst->callback ? inst->callback(type, data) : 0;
}

/* Scans one file and reports it; returns whether it is infected. */
static int scan_file(instance *inst, const char *path)
{
    enum { CHUNK = 1 << 20 };
    file_details details = { path, 0, 0 };
    const signature *found = NULL;
    unsigned char *buffer;
    size_t have = 0, keep = 0, got, i;
    char message[512];
    engine *e;
    FILE *f;

    callback(inst, CB_PRE_SCAN, &details);
    f = fopen(path, "rb");
    if (!f) {
        scan_error error = { details, FILE_OPEN_FAILED };
        log_msg(LOG_ERROR, "cannot open %s: %s", path, strerror(errno));
        callback(inst, CB_ERROR, &error);
        return 0;
    }
    pthread_mutex_lock(&lock);
    e = inst->eng;
    if (e) e->refs++;
    pthread_mutex_unlock(&lock);
    for (i = 0; e && i < e->count; i++)
        if (e->sigs[i].length - 1 > keep) keep = e->sigs[i].length - 1;

    /* Read in chunks; the tail of one chunk is kept before the next, so a signature that
     * straddles two chunks is still found. */
    buffer = malloc(keep + CHUNK);
    while (e && !found && (got = fread(buffer + have, 1, CHUNK, f)) > 0) {
        have += got;
        for (i = 0; !found && i < e->count; i++)
            if (memmem(buffer, have, e->sigs[i].bytes, e->sigs[i].length)) found = &e->sigs[i];
        if (have > keep) {
            memmove(buffer, buffer + have - keep, keep);
            have = keep;
        }
    }
    free(buffer);
    fclose(f);

    if (found) {
        file_status status = { details, 1, found->name, found->type, message };
        snprintf(message, sizeof message, "Contains a recognition pattern of the %s %s", found->type, found->name);
        log_msg(LOG_WARNING, "%s is infected with %s", path, found->name);
        callback(inst, CB_FILE_STATUS, &status);
    } else {
        file_status status = { details, 0, NULL, NULL, NULL };
        log_msg(LOG_DEBUG, "%s is clean", path);
        callback(inst, CB_FILE_STATUS, &status);
    }
    pthread_mutex_lock(&lock);
    engine_release(e);
    pthread_mutex_unlock(&lock);
    return found != NULL;
}

static int name_matches(const char *path, const char *pattern)
{
    const char *name = strrchr(path, '/');
    return !pattern || !*pattern || fnmatch(pattern, name ? name + 1 : path, FNM_CASEFOLD) == 0;
}

/* Goes down into subfolders on the same file system only, and scans regular files only, so
 * no device, pipe or socket is read. A file that cannot be looked at is still tried, and its
 * error reported. */
static void scan_folder(instance *inst, const char *folder, const char *pattern, dev_t device)
{
    struct dirent *entry;
    DIR *dir = opendir(folder);
    if (!dir) {
        scan_error error = { { folder, 0, 0 }, FILE_OPEN_FAILED };
        log_msg(LOG_ERROR, "cannot open folder %s: %s", folder, strerror(errno));
        callback(inst, CB_ERROR, &error);
        return;
    }
    while (!inst->abort && (entry = readdir(dir))) {
        struct stat info;
        char *path;
        if (!strcmp(entry->d_name, ".") || !strcmp(entry->d_name, "..")) continue;
        path = malloc(strlen(folder) + strlen(entry->d_name) + 2);
        sprintf(path, "%s%s%s", folder, folder[strlen(folder) - 1] == '/' ? "" : "/", entry->d_name);
        if (lstat(path, &info) == 0 && S_ISDIR(info.st_mode)) {
            if (info.st_dev == device) scan_folder(inst, path, pattern, device);
        } else if (name_matches(path, pattern) && (stat(path, &info) != 0 || S_ISREG(info.st_mode)))
            scan_file(inst, path);
        free(path);
    }
    closedir(dir);
}

int SAVAPI_get_version(savapi_version *version)
{
    *version = (savapi_version){ 1, 0, 0, 0 };
    return SUCCESS;
}

int SAVAPI_initialize(const global_init *init)
{
    int status;
    if (!init || !init->vdf_dir) return INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    status = current ? ALREADY_INITIALIZED : engine_load(init->vdf_dir, &current);
    if (status == SUCCESS) {
        snprintf(vdf_dir, sizeof vdf_dir, "%s", init->vdf_dir);
        names_file[0] = 0;
    }
    pthread_mutex_unlock(&lock);
    return status;
}

int SAVAPI_uninitialize(void)
{
    pthread_mutex_lock(&lock);
    if (!current) {
        pthread_mutex_unlock(&lock);
        return NOT_INITIALIZED;
    }
    engine_release(current);
    current = NULL;
    pthread_mutex_unlock(&lock);
    log_msg(LOG_INFO, "engine uninitialized");
    return SUCCESS;
}

int SAVAPI_engine_versions_get(savapi_version *engine_version, savapi_version *pack, savapi_version *vdf)
{
    pthread_mutex_lock(&lock);
    if (!current) {
        pthread_mutex_unlock(&lock);
        return NOT_INITIALIZED;
    }
    *engine_version = *pack = (savapi_version){ 1, 0, 0, 0 };
    *vdf = current->vdf;
    pthread_mutex_unlock(&lock);
    return SUCCESS;
}

/* Reloads the signatures from the VDF folder given at initialize. */
int SAVAPI_reload_engine(void)
{
    engine *e;
    int status;
    if (!current) return NOT_INITIALIZED;
    if ((status = engine_load(vdf_dir, &e)) == SUCCESS) engine_swap(e);
    return status;
}

/* Reloads the signatures from the VDF folder given here; a plain reload still reads the one
 * given at initialize. */
int SAVAPI_reload_engine_ex(const global_init *init)
{
    engine *e;
    int status;
    if (!init || !init->vdf_dir) return INVALID_PARAMETER;
    if (!current) return NOT_INITIALIZED;
    if ((status = engine_load(init->vdf_dir, &e)) == SUCCESS) engine_swap(e);
    return status;
}

int SAVAPI_set_log_callback(log_callback cb, int level, int user_data)
{
    log_cb = cb;
    log_level = level;
    log_user = user_data;
    return SUCCESS;
}

int SAVAPI_extract_malware_names(const char *directory)
{
    char *dir, path[PATH_MAX];
    size_t i, j;
    FILE *f;
    if (!directory) return INVALID_PARAMETER;
    pthread_mutex_lock(&lock);
    if (!current) {
        pthread_mutex_unlock(&lock);
        return NOT_INITIALIZED;
    }
    dir = copy_path(directory);
    snprintf(path, sizeof path, "%s/malware_names.txt", dir);
    free(dir);
    if (!(f = fopen(path, "w"))) {
        pthread_mutex_unlock(&lock);
        log_msg(LOG_ERROR, "cannot write %s: %s", path, strerror(errno));
        return FILE_OPEN_FAILED;
    }
    for (i = 0; i < current->count; i++) {
        for (j = 0; j < i && strcmp(current->sigs[j].name, current->sigs[i].name); j++)
            ;
        if (j == i) fprintf(f, "%s\n", current->sigs[i].name);
    }
    fclose(f);
    snprintf(names_file, sizeof names_file, "%s", path);
    pthread_mutex_unlock(&lock);
    return SUCCESS;
}

/* The protection cloud cannot be reached from here: the engine only records that it was asked. */
int SAVAPI_APC_initialize(const apc_init *init)
{
    if (!init) return INVALID_PARAMETER;
    if (!current) return NOT_INITIALIZED;
    if (apc_initialized) return ALREADY_INITIALIZED;
    apc_initialized = 1;
    log_msg(LOG_INFO, "protection cloud initialized (no cloud is reachable)");
    return SUCCESS;
}

int SAVAPI_APC_uninitialize(void)
{
    if (!apc_initialized) return NOT_INITIALIZED;
    apc_initialized = 0;
    return SUCCESS;
}

int SAVAPI_create_instance(instance **created)
{
    instance *inst;
    pthread_mutex_lock(&lock);
    if (!current) {
        pthread_mutex_unlock(&lock);
        return NOT_INITIALIZED;
    }
    inst = calloc(1, sizeof *inst);
    inst->eng = current;
    current->refs++;
    pthread_mutex_unlock(&lock);
    *created = inst;
    return SUCCESS;
}

static void instance_free(instance *inst)
{
    int i;
    pthread_mutex_lock(&lock);
    engine_release(inst->eng);
    pthread_mutex_unlock(&lock);
    for (i = 0; i < OPTION_COUNT; i++) free(inst->options[i]);
    free(inst);
}

int SAVAPI_release_instance(instance *inst)
{
    if (!inst) return INVALID_PARAMETER;
    instance_free(inst);
    return SUCCESS;
}

int SAVAPI_register_callback(instance *inst, scan_callback cb)
{
    if (!inst) return INVALID_PARAMETER;
    inst->callback = cb;
    return SUCCESS;
}

int SAVAPI_set(instance *inst, int option, const char *value)
{
    if (!inst) return INVALID_PARAMETER;
    if (option <= 0 || option >= OPTION_COUNT || option == OPT_MALWARE_NAMES_FILE || option == OPT_EXPIRE)
        return OPTION_NOT_SUPPORTED;
    free(inst->options[option]);
    inst->options[option] = strdup(value ? value : "");
    return SUCCESS;
}

int SAVAPI_get(instance *inst, int option, char *value, int size)
{
    const char *answer;
    if (!inst || !value || size <= 0) return INVALID_PARAMETER;
    if (option == OPT_EXPIRE) {
        log_msg(LOG_ERROR, "no valid licence key");
        return KEY_FILE_NOT_VALID;
    }
    if (option <= 0 || option >= OPTION_COUNT) return OPTION_NOT_SUPPORTED;
    answer = option == OPT_MALWARE_NAMES_FILE ? (names_file[0] ? names_file : NULL) : inst->options[option];
    if (!answer) return NOT_FOUND;
    snprintf(value, (size_t)size, "%s", answer);
    return SUCCESS;
}

int SAVAPI_scan(instance *inst, const char *target, const char *pattern)
{
    struct stat info;
    char *path;
    int status;
    if (!inst || !target) return INVALID_PARAMETER;
    path = copy_path(target);
    if (stat(path, &info) != 0) {
        log_msg(LOG_ERROR, "cannot scan %s: %s", path, strerror(errno));
        free(path);
        return FILE_OPEN_FAILED;
    }
    if (S_ISDIR(info.st_mode))
        scan_folder(inst, path, pattern, info.st_dev);
    else if (name_matches(path, pattern))
        scan_file(inst, path);
    free(path);
    /* An abort asked for before the scan began ends it too; it is spent once the scan ends. */
    status = inst->abort ? SCAN_ABORTED : SUCCESS;
    inst->abort = 0;
    return status;
}

int SAVAPI_abort_scan(instance *inst)
{
    if (!inst) return INVALID_PARAMETER;
    inst->abort = 1;
    log_msg(LOG_DEBUG, "scan aborted");
    return SUCCESS;
}

/* ---- on-access ---- */

int SAVAPI_OA_initialize(const oa_init *init)
{
    if (!init) return INVALID_PARAMETER;
    if (!current) return NOT_INITIALIZED;
    if (oa_initialized) return ALREADY_INITIALIZED;
    oa_initialized = 1;
    oa_threads = init->threads_number ? init->threads_number : 1;
    return SUCCESS;
}

int SAVAPI_OA_create_instances(oa_instance_callback init_cb, oa_instance_callback uninit_cb)
{
    unsigned i;
    if (!oa_initialized) return NOT_INITIALIZED;
    if (oa_count) return ALREADY_INITIALIZED;
    oa_instances = calloc(oa_threads, sizeof *oa_instances);
    oa_uninit = uninit_cb;
    for (i = 0; i < oa_threads; i++) {
        SAVAPI_create_instance(&oa_instances[i]);
        if (init_cb) init_cb(oa_instances[i]);
        oa_count++;
    }
    log_msg(LOG_INFO, "%u on-access instances created", oa_count);
    return SUCCESS;
}

int SAVAPI_OA_set(int option, const char *value)
{
    if (!oa_initialized) return NOT_INITIALIZED;
    if (option <= 0 || option >= OA_OPTION_COUNT) return OPTION_NOT_SUPPORTED;
    pthread_mutex_lock(&lock);
    free(oa_options[option]);
    oa_options[option] = copy_path(value ? value : "");
    pthread_mutex_unlock(&lock);
    return SUCCESS;
}

/* Whether a written file is to be scanned: its extension is listed (or no list is set) and
 * no excepted-files pattern matches it. A pattern ending in "*.*" means every file below. */
static int oa_wanted(const char *path)
{
    const char *name = strrchr(path, '/'), *dot;
    char *list, *entry, *rest;
    int wanted = 1;

    name = name ? name + 1 : path;
    dot = strrchr(name, '.');
    pthread_mutex_lock(&lock);
    if (oa_options[OA_EXTENSIONS_LIST] && *oa_options[OA_EXTENSIONS_LIST]) {
        wanted = 0;
        list = strdup(oa_options[OA_EXTENSIONS_LIST]);
        for (entry = strtok_r(list, ";", &rest); entry && !wanted; entry = strtok_r(NULL, ";", &rest)) {
            while (*entry == '*' || *entry == '.') entry++;
            wanted = dot && *entry && strcasecmp(dot + 1, entry) == 0;
        }
        free(list);
    }
    if (wanted && oa_options[OA_EXCEPTED_FILES]) {
        list = strdup(oa_options[OA_EXCEPTED_FILES]);
        for (entry = strtok_r(list, ";", &rest); entry && wanted; entry = strtok_r(NULL, ";", &rest)) {
            size_t length = strlen(entry);
            if (length >= 3 && !strcmp(entry + length - 3, "*.*")) entry[length - 2] = 0;
            wanted = fnmatch(entry, path, FNM_CASEFOLD) != 0;
        }
        free(list);
    }
    pthread_mutex_unlock(&lock);
    return wanted;
}

static void oa_scan(const char *path)
{
    file_details details = { path, 0, 0 };
    instance *inst;
    int action;
    if (!oa_wanted(path)) {
        log_msg(LOG_DEBUG, "on-access: %s not scanned", path);
        return;
    }
    inst = oa_instances[oa_next++ % oa_count];
    scan_file(inst, path);
    action = callback(inst, CB_OA_FILE_RESULT, &details);
    log_msg(LOG_INFO, "on-access: %s %s", action == ACTION_DENY ? "denied" : "allowed", path);
}

/* The watches are in place before start returns, so no file written after it is missed. */
static int watch_fd, watch_count, watch_wds[64];
static char *watch_folders, *watch_names[64];

static void *oa_watch(void *unused)
{
    char buffer[8192] __attribute__((aligned(__alignof__(struct inotify_event))));
    (void)unused;
    while (watching) {
        struct pollfd ready = { watch_fd, POLLIN, 0 };
        ssize_t length;
        char *p;
        if (poll(&ready, 1, 100) <= 0) continue;
        length = read(watch_fd, buffer, sizeof buffer);
        for (p = buffer; length > 0 && p < buffer + length; p += sizeof(struct inotify_event) + ((struct inotify_event *)p)->len) {
            const struct inotify_event *event = (const struct inotify_event *)p;
            char path[PATH_MAX];
            int i;
            if (!event->len) continue;
            for (i = 0; i < watch_count && watch_wds[i] != event->wd; i++)
                ;
            if (i == watch_count) continue;
            snprintf(path, sizeof path, "%s/%s", watch_names[i], event->name);
            oa_scan(path);
        }
    }
    close(watch_fd);
    free(watch_folders);
    return NULL;
}

int SAVAPI_OA_start_scan(void)
{
    const char *variable = getenv("SAVAPI_OA_WATCH");
    char *folder, *rest;
    if (!oa_count) return NOT_INITIALIZED;
    if (watching) return SUCCESS;
    watch_fd = inotify_init1(IN_NONBLOCK);
    watch_folders = strdup(variable ? variable : "");
    watch_count = 0;
    for (folder = strtok_r(watch_folders, ":", &rest); folder && watch_count < 64; folder = strtok_r(NULL, ":", &rest)) {
        if ((watch_wds[watch_count] = inotify_add_watch(watch_fd, folder, IN_CLOSE_WRITE | IN_MOVED_TO)) < 0) {
            log_msg(LOG_ERROR, "on-access: cannot watch %s: %s", folder, strerror(errno));
            continue;
        }
        watch_names[watch_count++] = folder;
    }
    watching = 1;
    pthread_create(&watcher, NULL, oa_watch, NULL);
    log_msg(LOG_INFO, "on-access scanning started");
    return SUCCESS;
}

int SAVAPI_OA_stop_scan(void)
{
    if (!watching) return SUCCESS;
    watching = 0;
    pthread_join(watcher, NULL);
    log_msg(LOG_INFO, "on-access scanning stopped");
    return SUCCESS;
}

int SAVAPI_OA_uninitialize(void)
{
    unsigned i;
    if (!oa_initialized) return NOT_INITIALIZED;
    SAVAPI_OA_stop_scan();
    for (i = 0; i < oa_count; i++) {
        if (oa_uninit) oa_uninit(oa_instances[i]);
        instance_free(oa_instances[i]);
    }
    free(oa_instances);
    oa_instances = NULL;
    oa_count = 0;
    for (i = 0; i < OA_OPTION_COUNT; i++) {
        free(oa_options[i]);
        oa_options[i] = NULL;
    }
    oa_initialized = 0;
    return SUCCESS;
}
