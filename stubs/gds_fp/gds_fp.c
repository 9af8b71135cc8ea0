/*
 * Stand-in for gds_fp.dll, the client library of the GDS daemon, which can't be had here.
 * It exports the cdecl calls that GdsInterop.NativeMethods declares, keeps the daemon's state in
 * memory for the life of the process (one mutex guards it) and answers every call through its
 * callbacks, on the calling thread, with values computed from the input.
 *
 * Accounts start from the setting GDS_FP_ACCOUNTS ("id=email;id=email"), read at first use.
 * Billing and sign-in are services that are not rebuilt here: a purchase always stays unpaid and
 * sign-in is never available.
 *
 * Error codes passed to the error callback:
 *   1     a needed argument is missing or empty (or the state is full)
 *   2     no account has that id
 *   3     the package is not recorded as installed
 *   4     the purchase was not completed (always, for every purchase)
 *   5     sign-in is not available
 *   1000  the refresh token is empty (BssIdentityErrorCode.EmptyRefreshToken)
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define INVALID_ARGUMENT 1
#define UNKNOWN_ACCOUNT 2
#define NOT_INSTALLED 3
#define PURCHASE_NOT_COMPLETED 4
#define SIGN_IN_UNAVAILABLE 5
#define EMPTY_REFRESH_TOKEN 1000

#define STATUS_SUCCESS 1
#define STATUS_NO_ENTITLEMENT 3

#define MAX_ITEMS 256
#define MAX_TEXT 256

typedef void (*error_cb)(int code, const char *message);
typedef void (*done_cb)(void);
typedef void (*text_cb)(const char *text);
typedef void (*launch_v2_cb)(int status, const char *session_token);
typedef struct { char *AccountId; char *Email; } AccountDetails;
typedef void (*accounts_cb)(int count, AccountDetails *accounts);
typedef struct { int32_t SourcePid; int64_t SourceWindowHandle; } LaunchPurchaseWindowOptions;

typedef struct { char id[MAX_TEXT]; char email[MAX_TEXT]; uint64_t android_id; } account_t;
typedef struct { char name[MAX_TEXT]; char referrer[MAX_TEXT]; } package_t;

static pthread_mutex_t state_lock = PTHREAD_MUTEX_INITIALIZER;
static int accounts_loaded;
static account_t accounts[MAX_ITEMS];
static int account_count;
static package_t packages[MAX_ITEMS];
static int package_count;
static char default_account[MAX_TEXT];
static int basic_thread_pool, policies_accepted, purchase_pid;
static uint64_t launch_counter;
static intptr_t request_counter;

static int empty(const char *text) { return text == NULL || *text == '\0'; }

static void copy(char *target, const char *source) { snprintf(target, MAX_TEXT, "%s", source ? source : ""); }

/* FNV-1a over the text, continuing from hash. */
static uint64_t hash(uint64_t hash, const char *text)
{
    if (hash == 0) hash = 14695981039346656037ULL;
    for (; text && *text; text++) hash = (hash ^ (unsigned char)*text) * 1099511628211ULL;
    return (hash ^ 0xff) * 1099511628211ULL;
}

static void *next_handle(void)
{
    pthread_mutex_lock(&state_lock);
    intptr_t handle = ++request_counter;
    pthread_mutex_unlock(&state_lock);
    return (void *)handle;
}

static void add_account_locked(const char *id, const char *email)
{
    if (account_count == MAX_ITEMS) return;
    copy(accounts[account_count].id, id);
    copy(accounts[account_count].email, email);
    accounts[account_count++].android_id = 0;
}

static void load_accounts_locked(void)
{
    if (accounts_loaded) return;
    accounts_loaded = 1;
    const char *setting = getenv("GDS_FP_ACCOUNTS");
    char *list = strdup(setting ? setting : ""), *rest = list, *entry;
    while ((entry = strsep(&rest, ";")) != NULL) {
        char *email = strchr(entry, '=');
        if (email) *email++ = '\0';
        if (!empty(entry)) add_account_locked(entry, email);
    }
    free(list);
}

static int find_account_locked(const char *id)
{
    load_accounts_locked();
    for (int i = 0; i < account_count; i++)
        if (strcmp(accounts[i].id, id) == 0) return i;
    return -1;
}

static int find_package_locked(const char *name)
{
    for (int i = 0; i < package_count; i++)
        if (strcmp(packages[i].name, name) == 0) return i;
    return -1;
}

/* Checks the account id: 0 when it names a known account, else the error code (message set). */
static int check_account(const char *account_id, const char **message)
{
    if (empty(account_id)) { *message = "account id is missing"; return INVALID_ARGUMENT; }
    pthread_mutex_lock(&state_lock);
    int found = find_account_locked(account_id) >= 0;
    pthread_mutex_unlock(&state_lock);
    if (!found) { *message = "unknown account"; return UNKNOWN_ACCOUNT; }
    return 0;
}

void UseBasicThreadPoolForIpc(int use_basic_thread_pool)
{
    pthread_mutex_lock(&state_lock);
    basic_thread_pool = use_basic_thread_pool != 0;
    pthread_mutex_unlock(&state_lock);
}

void *LaunchSignInFlow(text_cb on_success, error_cb on_error)
{
    (void)on_success;
    on_error(SIGN_IN_UNAVAILABLE, "sign-in is not available");
    return next_handle();
}

void *BootstrapExternalAccountManager(const char *client_id, const char *device_id, const char *account_id,
    text_cb on_success, error_cb on_error)
{
    (void)client_id; (void)device_id; (void)account_id; (void)on_success;
    on_error(SIGN_IN_UNAVAILABLE, "sign-in is not available");
    return next_handle();
}

void *GetAccessToken(const char *account_id, const char **scopes, int scopes_count, text_cb on_success,
    error_cb on_error)
{
    const char *message;
    int code = check_account(account_id, &message);
    if (code == 0 && scopes_count < 1) { code = INVALID_ARGUMENT; message = "no scope is given"; }
    uint64_t token_hash = hash(0, account_id);
    for (int i = 0; code == 0 && i < scopes_count; i++) {
        if (empty(scopes[i])) { code = INVALID_ARGUMENT; message = "a scope is empty"; }
        token_hash = hash(token_hash, scopes[i]);
    }
    if (code != 0) {
        on_error(code, message);
    } else {
        char token[MAX_TEXT];
        snprintf(token, sizeof token, "token-%016llx", (unsigned long long)token_hash);
        on_success(token);
    }
    return next_handle();
}

unsigned char RemoveAccount(const char *account_id, done_cb on_success, error_cb on_error)
{
    if (empty(account_id)) {
        on_error(INVALID_ARGUMENT, "account id is missing");
        return 0;
    }
    pthread_mutex_lock(&state_lock);
    int index = find_account_locked(account_id);
    if (index >= 0) {
        if (strcmp(default_account, account_id) == 0) default_account[0] = '\0';
        memmove(&accounts[index], &accounts[index + 1], (size_t)(--account_count - index) * sizeof(account_t));
    }
    pthread_mutex_unlock(&state_lock);
    if (index < 0) {
        on_error(UNKNOWN_ACCOUNT, "unknown account");
        return 0;
    }
    on_success();
    return 1;
}

void *ListAccounts(accounts_cb on_success, error_cb on_error)
{
    (void)on_error;
    pthread_mutex_lock(&state_lock);
    load_accounts_locked();
    int count = account_count;
    account_t *snapshot = malloc(sizeof(account_t) * (size_t)(count ? count : 1));
    memcpy(snapshot, accounts, sizeof(account_t) * (size_t)count);
    pthread_mutex_unlock(&state_lock);

    AccountDetails *details = malloc(sizeof(AccountDetails) * (size_t)(count ? count : 1));
    for (int i = 0; i < count; i++) {
        details[i].AccountId = snapshot[i].id;
        details[i].Email = snapshot[i].email;
    }
    on_success(count, details);
    free(details);
    free(snapshot);
    return next_handle();
}

void *AddExternalAccount(const char *refresh_token, text_cb on_success, error_cb on_error)
{
    if (empty(refresh_token)) {
        on_error(EMPTY_REFRESH_TOKEN, "refresh token is empty");
        return next_handle();
    }
    char account_id[MAX_TEXT];
    snprintf(account_id, sizeof account_id, "ext-%016llx", (unsigned long long)hash(0, refresh_token));
    pthread_mutex_lock(&state_lock);
    int full = 0;
    if (find_account_locked(account_id) < 0) {
        full = account_count == MAX_ITEMS;
        add_account_locked(account_id, "");
    }
    pthread_mutex_unlock(&state_lock);
    if (full) on_error(INVALID_ARGUMENT, "no room for another account");
    else on_success(account_id);
    return next_handle();
}

void *Health(const char *health_check_request_id, done_cb on_success, error_cb on_error)
{
    if (empty(health_check_request_id)) on_error(INVALID_ARGUMENT, "health check request id is missing");
    else on_success();
    return next_handle();
}

void *AcceptGpgPolicies(done_cb on_success, error_cb on_error)
{
    (void)on_error;
    pthread_mutex_lock(&state_lock);
    policies_accepted = 1;
    pthread_mutex_unlock(&state_lock);
    on_success();
    return next_handle();
}

void *GetDeviceId(text_cb on_success, error_cb on_error)
{
    char source[MAX_TEXT] = "";
    FILE *file = fopen("/etc/machine-id", "r");
    if (file) {
        if (!fgets(source, sizeof source, file)) source[0] = '\0';
        fclose(file);
        source[strcspn(source, "\r\n")] = '\0';
    }
    if (empty(source) && gethostname(source, sizeof source - 1) != 0) source[0] = '\0';
    if (empty(source)) {
        on_error(INVALID_ARGUMENT, "no machine id");
    } else {
        char pc_id[MAX_TEXT];
        snprintf(pc_id, sizeof pc_id, "%016llx", (unsigned long long)hash(0, source));
        on_success(pc_id);
    }
    return next_handle();
}

void SetEmulatorId(const char *account_id, uint64_t android_id, done_cb on_success, error_cb on_error)
{
    if (empty(account_id)) {
        on_error(INVALID_ARGUMENT, "account id is missing");
        return;
    }
    pthread_mutex_lock(&state_lock);
    int index = find_account_locked(account_id);
    if (index >= 0) accounts[index].android_id = android_id;
    pthread_mutex_unlock(&state_lock);
    if (index < 0) on_error(UNKNOWN_ACCOUNT, "unknown account");
    else on_success();
}

/* Checks account and package; 0 when both are good, else the error code (message set). */
static int check_launch(const char *account_id, const char *package_name, const char **message)
{
    int code = check_account(account_id, message);
    if (code == 0 && empty(package_name)) { code = INVALID_ARGUMENT; *message = "package name is missing"; }
    return code;
}

/* A session token from account, package, paths and a per-process counter. */
static void session_token(char *token, const char **parts, int count)
{
    pthread_mutex_lock(&state_lock);
    uint64_t token_hash = ++launch_counter;
    pthread_mutex_unlock(&state_lock);
    for (int i = 0; i < count; i++) token_hash = hash(token_hash, parts[i]);
    snprintf(token, MAX_TEXT, "session-%016llx", (unsigned long long)token_hash);
}

void PrepareLaunch(const char *account_id, const char *package_name, text_cb on_success, error_cb on_error)
{
    const char *message;
    int code = check_launch(account_id, package_name, &message);
    if (code != 0) {
        on_error(code, message);
        return;
    }
    char token[MAX_TEXT];
    const char *parts[] = { account_id, package_name };
    session_token(token, parts, 2);
    on_success(token);
}

void PrepareLaunchV2(const char *account_id, const char *package_name, const char *installation_root_path,
    const char *wpk_manifest_path, const char *wpk_manifest_signature_path, launch_v2_cb on_success,
    error_cb on_error)
{
    const char *message;
    int code = check_launch(account_id, package_name, &message);
    if (code != 0) {
        on_error(code, message);
        return;
    }
    pthread_mutex_lock(&state_lock);
    int installed = find_package_locked(package_name) >= 0;
    pthread_mutex_unlock(&state_lock);
    if (!installed) {
        on_success(STATUS_NO_ENTITLEMENT, "");
        return;
    }
    char token[MAX_TEXT];
    const char *parts[] = { account_id, package_name, installation_root_path, wpk_manifest_path,
        wpk_manifest_signature_path };
    session_token(token, parts, 5);
    on_success(STATUS_SUCCESS, token);
}

void SetDefaultAccount(const char *account_id, done_cb on_success, error_cb on_error)
{
    const char *message;
    int code = check_account(account_id, &message);
    if (code != 0) {
        on_error(code, message);
        return;
    }
    pthread_mutex_lock(&state_lock);
    copy(default_account, account_id);
    pthread_mutex_unlock(&state_lock);
    on_success();
}

void RecordInstall(const char *package_name, const char *install_referrer, done_cb on_success, error_cb on_error)
{
    if (empty(package_name)) {
        on_error(INVALID_ARGUMENT, "package name is missing");
        return;
    }
    pthread_mutex_lock(&state_lock);
    int index = find_package_locked(package_name);
    if (index < 0 && package_count < MAX_ITEMS) copy(packages[index = package_count++].name, package_name);
    if (index >= 0) copy(packages[index].referrer, install_referrer);
    pthread_mutex_unlock(&state_lock);
    if (index < 0) on_error(INVALID_ARGUMENT, "no room for another package");
    else on_success();
}

void RecordUninstall(const char *package_name, done_cb on_success, error_cb on_error)
{
    if (empty(package_name)) {
        on_error(INVALID_ARGUMENT, "package name is missing");
        return;
    }
    pthread_mutex_lock(&state_lock);
    int index = find_package_locked(package_name);
    if (index >= 0)
        memmove(&packages[index], &packages[index + 1], (size_t)(--package_count - index) * sizeof(package_t));
    pthread_mutex_unlock(&state_lock);
    if (index < 0) on_error(NOT_INSTALLED, "package is not installed");
    else on_success();
}

void LaunchPurchase(const char *account_id, const char *item_id, int item_type, const char *offer_id,
    const LaunchPurchaseWindowOptions *window_options, int is_points_spend_offer,
    const char *google_play_install_referrer, const char *android_device_id, done_cb on_success,
    error_cb on_error)
{
    (void)item_type; (void)offer_id; (void)is_points_spend_offer; (void)google_play_install_referrer;
    (void)android_device_id; (void)on_success;
    const char *message;
    int code = check_account(account_id, &message);
    if (code == 0 && empty(item_id)) { code = INVALID_ARGUMENT; message = "item id is missing"; }
    if (code == 0 && window_options == NULL) { code = INVALID_ARGUMENT; message = "window options are missing"; }
    if (code != 0) {
        on_error(code, message);
        return;
    }
    char text[MAX_TEXT];
    snprintf(text, sizeof text, "purchase not completed: billing is not available (pid %d, window %lld)",
        (int)window_options->SourcePid, (long long)window_options->SourceWindowHandle);
    on_error(PURCHASE_NOT_COMPLETED, text);
}

void PreparePurchase(int32_t source_pid, done_cb on_success, error_cb on_error)
{
    if (source_pid <= 0) {
        on_error(INVALID_ARGUMENT, "source pid is missing");
        return;
    }
    pthread_mutex_lock(&state_lock);
    purchase_pid = source_pid;
    pthread_mutex_unlock(&state_lock);
    on_success();
}
