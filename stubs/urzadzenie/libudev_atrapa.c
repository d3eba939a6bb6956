/*
 * ATRAPA (stand-in) biblioteki libudev.so.1 dla urządzeń z stubs/urzadzenie/atrapa.c.
 * To nie jest prawdziwy udev: HidSharp ładuje libudev.so.1 po nazwie, więc ta biblioteka,
 * położona w katalogu z LD_LIBRARY_PATH, podaje mu tylko urządzenia hidraw opisane w pliku
 * <HIDSTUB_DIR>/devices (domyślnie /tmp/hidstub/devices), który wystawia atrapa urządzenia.
 * Linia pliku: nazwa, VID, PID, bcdDevice, numer seryjny, producent, produkt (rozdzielone tabulatorem).
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

struct udev { int ref; };

struct udev_list_entry { char *name; struct udev_list_entry *next; };

struct udev_enumerate { int ref; int hidraw; struct udev_list_entry *first; };

struct udev_device {
    int ref;
    char syspath[256], devnode[256];
    char *atrybuty[7]; /* nazwa, idVendor, idProduct, bcdDevice, serial, manufacturer, product */
    struct udev_device *rodzic; /* urządzenie "usb"/"usb_device" */
};

struct udev_monitor { int ref; int fds[2]; };

static const char *katalog(void)
{
    const char *k = getenv("HIDSTUB_DIR");
    return k ? k : "/tmp/hidstub";
}

/* Czyta linię opisu urządzenia o danej nazwie (lub n-tą, gdy nazwa == NULL) z pliku devices. */
static int znajdz(const char *nazwa, int n, char *atrybuty[7])
{
    char sciezka[300], linia[512];
    snprintf(sciezka, sizeof sciezka, "%s/devices", katalog());
    FILE *f = fopen(sciezka, "r");
    if (!f) return 0;
    int i = 0, jest = 0;
    while (!jest && fgets(linia, sizeof linia, f)) {
        linia[strcspn(linia, "\n")] = 0;
        char *pola[7], *s = linia;
        int k;
        for (k = 0; k < 7 && s; k++) { pola[k] = s; s = strchr(s, '\t'); if (s) *s++ = 0; }
        if (k < 7) continue;
        if (nazwa ? strcmp(nazwa, pola[0]) == 0 : i == n) {
            for (k = 0; k < 7; k++) atrybuty[k] = strdup(pola[k]);
            jest = 1;
        }
        i++;
    }
    fclose(f);
    return jest;
}

struct udev *udev_new(void) { struct udev *u = calloc(1, sizeof *u); u->ref = 1; return u; }
struct udev *udev_ref(struct udev *u) { if (u) u->ref++; return u; }
struct udev *udev_unref(struct udev *u) { if (u && --u->ref == 0) free(u); return NULL; }

struct udev_enumerate *udev_enumerate_new(struct udev *u)
{
    (void)u;
    struct udev_enumerate *e = calloc(1, sizeof *e);
    e->ref = 1;
    return e;
}
struct udev_enumerate *udev_enumerate_ref(struct udev_enumerate *e) { if (e) e->ref++; return e; }
struct udev_enumerate *udev_enumerate_unref(struct udev_enumerate *e)
{
    if (e && --e->ref == 0) {
        while (e->first) { struct udev_list_entry *n = e->first->next; free(e->first->name); free(e->first); e->first = n; }
        free(e);
    }
    return NULL;
}
int udev_enumerate_add_match_subsystem(struct udev_enumerate *e, const char *s) { e->hidraw = strcmp(s, "hidraw") == 0; return 0; }
int udev_enumerate_add_match_parent(struct udev_enumerate *e, struct udev_device *d) { (void)e; (void)d; return 0; }
int udev_enumerate_scan_devices(struct udev_enumerate *e)
{
    struct udev_list_entry **koniec = &e->first;
    char *a[7];
    for (int n = 0; e->hidraw && znajdz(NULL, n, a); n++) {
        struct udev_list_entry *w = calloc(1, sizeof *w);
        w->name = malloc(300);
        snprintf(w->name, 300, "/sys/class/hidraw/%s", a[0]);
        *koniec = w;
        koniec = &w->next;
        for (int k = 0; k < 7; k++) free(a[k]);
    }
    return 0;
}
struct udev_list_entry *udev_enumerate_get_list_entry(struct udev_enumerate *e) { return e->first; }
struct udev_list_entry *udev_list_entry_get_next(struct udev_list_entry *w) { return w->next; }
const char *udev_list_entry_get_name(struct udev_list_entry *w) { return w->name; }

struct udev_device *udev_device_new_from_subsystem_sysname(struct udev *u, const char *podsystem, const char *nazwa)
{
    (void)u;
    struct udev_device *d = calloc(1, sizeof *d);
    if (strcmp(podsystem, "hidraw") != 0 || !znajdz(nazwa, 0, d->atrybuty)) { free(d); return NULL; }
    d->ref = 1;
    snprintf(d->syspath, sizeof d->syspath, "/sys/class/hidraw/%s", nazwa);
    snprintf(d->devnode, sizeof d->devnode, "%s/%s", katalog(), nazwa);
    d->rodzic = calloc(1, sizeof *d->rodzic);
    d->rodzic->ref = 1;
    snprintf(d->rodzic->syspath, sizeof d->rodzic->syspath, "/sys/bus/usb/devices/%s", nazwa);
    memcpy(d->rodzic->atrybuty, d->atrybuty, sizeof d->atrybuty);
    return d;
}
struct udev_device *udev_device_new_from_syspath(struct udev *u, const char *syspath)
{
    const char *nazwa = strrchr(syspath, '/');
    return udev_device_new_from_subsystem_sysname(u, "hidraw", nazwa ? nazwa + 1 : syspath);
}
struct udev_device *udev_device_ref(struct udev_device *d) { if (d) d->ref++; return d; }
struct udev_device *udev_device_unref(struct udev_device *d)
{
    if (d && d->rodzic && --d->ref == 0) {
        for (int k = 0; k < 7; k++) free(d->atrybuty[k]);
        free(d->rodzic);
        free(d);
    }
    return NULL;
}
const char *udev_device_get_devnode(struct udev_device *d) { return d->rodzic ? d->devnode : NULL; }
const char *udev_device_get_syspath(struct udev_device *d) { return d->syspath; }
struct udev_device *udev_device_get_parent(struct udev_device *d) { return d->rodzic; }
struct udev_device *udev_device_get_parent_with_subsystem_devtype(struct udev_device *d, const char *s, const char *t)
{
    (void)s; (void)t;
    return d->rodzic;
}
const char *udev_device_get_sysattr_value(struct udev_device *d, const char *nazwa)
{
    static const char *nazwy[7] = { "", "idVendor", "idProduct", "bcdDevice", "serial", "manufacturer", "product" };
    if (d->rodzic) return NULL; /* atrybuty ma tylko rodzic "usb" */
    for (int k = 1; k < 7; k++)
        if (strcmp(nazwa, nazwy[k]) == 0) return d->atrybuty[k];
    return NULL;
}
int udev_device_get_is_initialized(struct udev_device *d) { (void)d; return 1; }

/* Monitor: deskryptor potoku, który nigdy nie staje się gotowy do czytania. */
struct udev_monitor *udev_monitor_new_from_netlink(struct udev *u, const char *nazwa)
{
    (void)u; (void)nazwa;
    struct udev_monitor *m = calloc(1, sizeof *m);
    m->ref = 1;
    if (pipe(m->fds) != 0) { free(m); return NULL; }
    return m;
}
struct udev_monitor *udev_monitor_unref(struct udev_monitor *m)
{
    if (m && --m->ref == 0) { close(m->fds[0]); close(m->fds[1]); free(m); }
    return NULL;
}
int udev_monitor_filter_add_match_subsystem_devtype(struct udev_monitor *m, const char *s, const char *t) { (void)m; (void)s; (void)t; return 0; }
int udev_monitor_enable_receiving(struct udev_monitor *m) { (void)m; return 0; }
int udev_monitor_get_fd(struct udev_monitor *m) { return m->fds[0]; }
struct udev_device *udev_monitor_receive_device(struct udev_monitor *m) { (void)m; return NULL; }
