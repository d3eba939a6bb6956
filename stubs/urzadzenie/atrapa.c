/*
 * ATRAPA URZĄDZEŃ (stand-in for the devices): nie jest to oprogramowanie puszki ani odbiorników.
 * Demon FUSE, który w katalogu montowania wystawia:
 *   hidraw0     - puszka "Uniwersalny Konfigurator Radiowy" (VID 04D8, PID 55AB): wykonuje komendy
 *                 raportów opisanych na początku ObslugaUrzadzenia/src/ObslugaPuszki/FunkcjePuszki.cs
 *                 i przekazuje pakiety radiowe urządzeniom z pliku danych (urzadzenia.txt),
 *   hidraw1     - "Przywolywacz" (ten sam VID i PID): każda linia zapisana do pliku "przyciski"
 *                 ("ID klawisz bateria kanal", np. "0A0B0C0D 5 0 1") staje się jednym raportem wejściowym,
 *   przyciski   - wejście dla przywoływacza,
 *   devices     - opis urządzeń dla atrapy libudev.so.1 (libudev_atrapa.c).
 * Odbiorniki mają piloty zarejestrowane z pliku danych i wykonują komendy specjalne (Zapisz pod adresem
 * 0xFFFF). Piloty 27 MHz z pliku danych odpowiadają w trybie bootloadera, gdy puszka ma radio 27 MHz;
 * który z nich leży na programatorze, atrapa czyta z pliku danych przy każdej paczce budzącej.
 * Wypisuje po jednej linii dla każdego obsłużonego raportu i pakietu.
 * Użycie: atrapa <katalog_montowania> <plik_urzadzen>
 */
#define FUSE_USE_VERSION 35
#include <fuse.h>
#include <errno.h>
#include <fcntl.h>
#include <sys/ioctl.h>
#include <linux/hidraw.h>
#include <poll.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define RAPORT 64
#define PAMIEC 256
#define REG_PAYLOADLENGTH 0x32

/* Deskryptor raportów: vendor-defined, 64 bajty wejścia i wyjścia, bez numerów raportów. */
static const unsigned char deskryptor[] = {
    0x06, 0x00, 0xFF, 0x09, 0x01, 0xA1, 0x01, 0x15, 0x00, 0x26, 0xFF, 0x00, 0x75, 0x08,
    0x95, 0x40, 0x09, 0x01, 0x81, 0x02, 0x95, 0x40, 0x09, 0x01, 0x91, 0x02, 0xC0
};

/* Otwarcie węzła hidraw: własna kolejka raportów, więc odpowiedź puszki trafia do tego, kto pisał */
struct otwarcie {
    int hid, uzywane, czyta;
    unsigned char kolejka[32][RAPORT];
    int poczatek, ile;
    struct fuse_pollhandle *ph;
};
static struct otwarcie otwarcia[32];
static const char *opis_urzadzen =
    "hidraw0\t04d8\t55ab\t0100\t0001\tBrirazo s. j.\tUniwersalny Konfigurator Radiowy\n"
    "hidraw1\t04d8\t55ab\t0100\t0002\tBrirazo s. j.\tPrzywolywacz\n";
static pthread_mutex_t blokada = PTHREAD_MUTEX_INITIALIZER;

/* Strona pilota zarejestrowanego w odbiorniku (60 bajtów, układ z Odbiornik.WczytajKolejnegoPilota) */
#define STRONA 60
enum { S_SERIAL = 0, S_PODPIS = 4, S_OPIS = 20, S_TYP = 52, S_GRUPA = 53, S_WAZNOSC = 54, S_BLOKADA = 56, S_SEKTOR = 57, S_POZYCJA = 59 };

/* Urządzenie radiowe z pliku danych */
struct urzadzenie {
    unsigned char klasa[2], id[4], nip[5], wersja[2];
    int spi, obudzone, slot, potwierdzone;
    unsigned char transakcja[3], potwierdzona_transakcja[3];
    unsigned char pamiec[PAMIEC];
    unsigned char piloty[16][STRONA];
    int liczba_pilotow, kursor;
};
static struct urzadzenie urzadzenia[32];
static int liczba_urzadzen;

/* Pilot 27 MHz z pliku danych: ID z odpowiedzi READ_ID, liczba klawiszy i pamięć EEPROM */
struct pilot27 {
    unsigned char id[2], eeprom[PAMIEC];
    int klawisze;
};
static struct pilot27 piloty27[8];
static int liczba_pilotow27, pilot_w_bootloaderze = -1;
static const char *plik_danych;

/* Stan puszki */
static int radio, timeout_ms = 50, szyfrowanie, licznik_przywolywacza;
static unsigned char rejestry[128];

static void wypisz(const char *naglowek, const unsigned char *d, int n)
{
    printf("%s", naglowek);
    for (int i = 0; i < n; i++) printf(" %02X", d[i]);
    printf("\n");
    fflush(stdout);
}

static int hex(const char *s, unsigned char *wynik, int n)
{
    if ((int)strlen(s) != 2 * n) return 0;
    for (int i = 0; i < n; i++) {
        unsigned v;
        if (sscanf(s + 2 * i, "%2x", &v) != 1) return 0;
        wynik[i] = (unsigned char)v;
    }
    return 1;
}

/* Liczba pilotów w rejestrach 27..28 odbiornika (LiczbaZarejestrowanychPilotow) */
static void policz_piloty(struct urzadzenie *u)
{
    u->pamiec[27] = (unsigned char)u->liczba_pilotow;
    u->pamiec[28] = (unsigned char)(u->liczba_pilotow >> 8);
}

/* Linia "pilot serial typ ważność podpis grupa blokada opis" pod odbiornikiem: jego zarejestrowany pilot */
static void wczytaj_pilota(struct urzadzenie *u, const char *linia)
{
    char serial[16], waznosc[16], podpis[32], opis[64] = "";
    unsigned typ, grupa, blokada, d, m, r;
    unsigned char *s = u->piloty[u->liczba_pilotow];
    if (u->liczba_pilotow == 16 || sscanf(linia, "pilot %15s %u %15s %31s %u %u %63[^\n]", serial, &typ, waznosc, podpis, &grupa, &blokada, opis) < 6
        || !hex(serial, s + S_SERIAL, 4)) {
        printf("zla linia pilota: %s", linia);
        return;
    }
    memset(s + S_PODPIS, 0, STRONA - S_PODPIS);
    if (strcmp(podpis, "-") != 0) memcpy(s + S_PODPIS, podpis, strlen(podpis) < 16 ? strlen(podpis) : 16);
    memcpy(s + S_OPIS, opis, strlen(opis) < 32 ? strlen(opis) : 32);
    s[S_TYP] = (unsigned char)typ;
    s[S_GRUPA] = (unsigned char)grupa;
    if (sscanf(waznosc, "%u.%u.%u", &d, &m, &r) == 3) { /* miesiąc i rok od 2018 w bajcie 54, dzień w 55 */
        s[S_WAZNOSC] = (unsigned char)(m << 4 | ((r - 2018) & 0x0F));
        s[S_WAZNOSC + 1] = (unsigned char)d;
    }
    s[S_BLOKADA] = blokada ? 0x00 : 0xFF;
    s[S_SEKTOR] = (unsigned char)(u->liczba_pilotow / 8);
    s[S_POZYCJA] = (unsigned char)(u->liczba_pilotow % 8);
    u->liczba_pilotow++;
    policz_piloty(u);
}

/* Linia "pilot27 ID klawisze [NIP]": pilot 27 MHz z pustą pamięcią EEPROM (0xFF), NIP pod adresem 0xE0 */
static void wczytaj_pilota27(const char *linia)
{
    char id[16], nip[16] = "";
    struct pilot27 *p = &piloty27[liczba_pilotow27];
    memset(p->eeprom, 0xFF, PAMIEC);
    if (liczba_pilotow27 == 8 || sscanf(linia, "pilot27 %15s %d %15s", id, &p->klawisze, nip) < 2 || !hex(id, p->id, 2)
        || (nip[0] && !hex(nip, p->eeprom + 0xE0, 5))) {
        printf("zla linia pilota 27 MHz: %s", linia);
        return;
    }
    printf("pilot 27 MHz %s: %d klawisze, NIP %s\n", id, p->klawisze, nip[0] ? nip : "brak");
    liczba_pilotow27++;
}

/* Który pilot 27 MHz leży na programatorze: linia "programator ID" pliku danych (brak linii albo "-": żaden) */
static int pilot_na_programatorze(void)
{
    FILE *f = fopen(plik_danych, "r");
    char linia[256], id[16];
    unsigned char b[2];
    int wynik = -1;
    while (f && fgets(linia, sizeof linia, f))
        if (sscanf(linia, "programator %15s", id) == 1 && hex(id, b, 2))
            for (int i = 0; i < liczba_pilotow27; i++)
                if (memcmp(piloty27[i].id, b, 2) == 0) wynik = i;
    if (f) fclose(f);
    return wynik;
}

/* Linia pliku: klasa ID NIP wersja spi nazwa, np. "0300 0A0B0C0D 1234567890 0103 1 Brama" */
static void wczytaj_urzadzenia(const char *plik)
{
    FILE *f = fopen(plik, "r");
    char linia[256], k[8], id[16], nip[16], w[8], nazwa[64];
    int spi;
    if (!f) { perror(plik); exit(1); }
    plik_danych = plik;
    while (fgets(linia, sizeof linia, f) && liczba_urzadzen < 32) {
        struct urzadzenie *u = &urzadzenia[liczba_urzadzen];
        nazwa[0] = 0;
        if (strncmp(linia, "pilot ", 6) == 0 && liczba_urzadzen > 0) { wczytaj_pilota(u - 1, linia); continue; }
        if (strncmp(linia, "pilot27 ", 8) == 0) { wczytaj_pilota27(linia); continue; }
        if (linia[0] == '#' || sscanf(linia, "%7s %15s %15s %7s %d %63[^\n]", k, id, nip, w, &spi, nazwa) < 5) continue;
        if (!hex(k, u->klasa, 2) || !hex(id, u->id, 4) || !hex(nip, u->nip, 5) || !hex(w, u->wersja, 2)) continue;
        u->spi = spi;
        u->obudzone = !spi;
        u->slot = rand() & 0xFF;
        memset(u->pamiec + 1, ' ', 20); /* nazwa w rejestrach 1..20 */
        memcpy(u->pamiec + 1, nazwa, strlen(nazwa) < 20 ? strlen(nazwa) : 20);
        memcpy(u->pamiec + 68, u->nip, 5); /* NIP w rejestrach 68..72 */
        u->pamiec[29] = 0x21; /* PIN 1,2,3,4 w półbajtach, rejestry SetPIN 29..30 */
        u->pamiec[30] = 0x43;
        u->kursor = -1;
        printf("urzadzenie %s: klasa %s ID %s NIP %s wersja %s %s\n", nazwa, k, id, nip, w, spi ? "spi" : "czuwa");
        liczba_urzadzen++;
    }
    fclose(f);
}

static void dodaj_raport(struct otwarcie *h, const unsigned char *r)
{
    if (h->ile == 32) return;
    memcpy(h->kolejka[(h->poczatek + h->ile++) % 32], r, RAPORT);
    if (h->ph) {
        fuse_notify_poll(h->ph);
        fuse_pollhandle_destroy(h->ph);
        h->ph = NULL;
    }
}

static unsigned char crc8(const unsigned char *d, int n)
{
    unsigned char c = 0;
    for (int i = 0; i < n; i++) {
        c ^= d[i];
        for (int b = 0; b < 8; b++) c = (c & 0x80) ? (unsigned char)((c << 1) ^ 0x07) : (unsigned char)(c << 1);
    }
    return c;
}

static int pasuje(const unsigned char *a, const unsigned char *wlasne, int n)
{
    static const unsigned char wszyscy[4] = { 0xFF, 0xFF, 0xFF, 0xFF };
    return memcmp(a, wlasne, n) == 0 || memcmp(a, wszyscy, n) == 0;
}

/* Komenda specjalna odbiornika (Zapisz pod adresem 0xFFFF), p[9] to jej numer. Odpowiedź: 14 bajtów nagłówka
 * ([klasa][ID][4][FF FF][komenda][sektor LSB, MSB][pozycja][0]) i dane; zwraca długość albo -1 (brak odpowiedzi). */
static int specjalna(struct urzadzenie *u, const unsigned char *p, int n, unsigned char *odp)
{
    static const unsigned char pusta[STRONA] = { 0xFF, 0xFF, 0xFF, 0xFF };
    unsigned char *s = NULL;
    int i;
    memset(odp + 6, 0, 8);
    memcpy(odp + 6, p + 6, n < 14 ? n - 6 : 8);
    if (p[9] == 0x00 || p[9] == 0x01) { /* kolejna strona pilota: 0x00 pierwsze 35 bajtów, 0x01 pozostałe 25 */
        if (p[9] == 0x00) u->kursor = u->kursor >= u->liczba_pilotow ? 0 : u->kursor + 1;
        s = u->kursor >= 0 && u->kursor < u->liczba_pilotow ? u->piloty[u->kursor] : (unsigned char *)pusta;
        memcpy(odp + 10, s + S_SEKTOR, 3);
        memcpy(odp + 14, p[9] == 0x00 ? s : s + 35, p[9] == 0x00 ? 35 : 25);
        printf("odbiornik: strona pilota %d czesc %d\n", u->kursor, p[9]);
        return p[9] == 0x00 ? 14 + 35 : 14 + 25;
    }
    if (p[9] == 0x80) { /* usunięcie wszystkich pilotów */
        u->liczba_pilotow = 0;
        policz_piloty(u);
        printf("odbiornik: usuniete wszystkie piloty\n");
        return 14;
    }
    for (i = 0; i < u->liczba_pilotow; i++) /* 0x20 wskazuje pilota numerem seryjnym, pozostałe sektorem i pozycją */
        if (p[9] == 0x20 ? n >= 14 && memcmp(u->piloty[i] + S_SERIAL, p + 10, 4) == 0
                         : n >= 14 && memcmp(u->piloty[i] + S_SEKTOR, p + 10, 3) == 0) {
            s = u->piloty[i];
            break;
        }
    if (!s) { printf("odbiornik: komenda specjalna %02X: brak pilota\n", p[9]); return -1; }
    switch (p[9]) {
    case 0x12: /* opis: 32 bajty */
        if (n < 14 + 32) return -1;
        memcpy(s + S_OPIS, p + 14, 32);
        break;
    case 0x13: /* grupa */
    case 0x14: /* blokada: 00 zablokowany, FF wolny */
        if (n < 15) return -1;
        s[p[9] == 0x13 ? S_GRUPA : S_BLOKADA] = p[14];
        break;
    case 0x20: /* usunięcie */
        memmove(s, s + STRONA, (size_t)(u->liczba_pilotow - 1 - i) * STRONA);
        u->liczba_pilotow--;
        policz_piloty(u);
        break;
    default:
        printf("odbiornik: nieznana komenda specjalna %02X\n", p[9]);
        return -1;
    }
    printf("odbiornik: komenda specjalna %02X pilot %d: grupa %d blokada %02X\n", p[9], i, s[S_GRUPA], s[S_BLOKADA]);
    return 14;
}

/* Pakiet na 27 MHz: paczka budząca (30 x 0x55) wprowadza pilota z programatora w bootloader, który odpowiada
 * na komendy [komenda][adres][0][dane]; zwraca długość odpowiedzi albo -1. */
static int bootloader(const unsigned char *p, int n, unsigned char *odp)
{
    static const unsigned char budzaca[30] = { [0 ... 29] = 0x55 };
    if (n == 30 && memcmp(p, budzaca, 30) == 0) {
        pilot_w_bootloaderze = pilot_na_programatorze();
        printf("radio: paczka budzaca, %s\n", pilot_w_bootloaderze < 0 ? "brak pilota na programatorze" : "pilot w bootloaderze");
        return -1;
    }
    if (pilot_w_bootloaderze < 0 || n < 3) return -1;
    struct pilot27 *pl = &piloty27[pilot_w_bootloaderze];
    int adres = p[1];
    memcpy(odp, p, 3);
    switch (p[0]) {
    case 0x01: /* READ_ID: bajt 1 po bicie na klawisz, ID w bajtach 3-4 */
        odp[1] = (unsigned char)((1 << pl->klawisze) - 1);
        memcpy(odp + 3, pl->id, 2);
        return 5;
    case 0x04: /* WRITE_CONFIG */
        return 3;
    case 0x05: /* WRITE_EEPROM */
        if (adres + n - 3 > PAMIEC) return -1;
        memcpy(pl->eeprom + adres, p + 3, n - 3);
        return 3;
    case 0x07: /* Read_EEPROM: 32 bajty od adresu */
        if (adres + 32 > PAMIEC) return -1;
        memcpy(odp + 3, pl->eeprom + adres, 32);
        return 35;
    default: /* wypełnienie 0xFF i nieznane komendy: bez odpowiedzi */
        return -1;
    }
}

/* Pakiet radiowy do urządzeń; zwraca długość odpowiedzi albo -1, gdy nikt nie odpowiada. */
static int nadaj(const unsigned char *p, int n, unsigned char *odp)
{
    wypisz("radio: pakiet", p, n);
    if (radio == 2) return bootloader(p, n, odp);
    if (rejestry[REG_PAYLOADLENGTH] == 36) { /* ramka HCS: budzenie */
        if (n != 11 || p[0] != 0x01 || crc8(p, 10) != p[10]) { printf("radio: ramka HCS odrzucona\n"); return -1; }
        for (int i = 0; i < liczba_urzadzen; i++) {
            struct urzadzenie *u = &urzadzenia[i];
            if (u->spi && !u->obudzone && pasuje(p + 1, u->id, 4) && pasuje(p + 5, u->klasa, 2)) {
                u->obudzone = 1;
                u->slot = rand() & 0xFF;
                wypisz("radio: obudzone", u->id, 4);
            }
        }
        return -1;
    }
    if (n == 6) { /* potwierdzenie znalezienia: [klasa][ID] */
        for (int i = 0; i < liczba_urzadzen; i++)
            if (memcmp(p, urzadzenia[i].klasa, 2) == 0 && memcmp(p + 2, urzadzenia[i].id, 4) == 0) {
                urzadzenia[i].potwierdzone = 1;
                memcpy(urzadzenia[i].potwierdzona_transakcja, urzadzenia[i].transakcja, 3);
                wypisz("radio: potwierdzone", urzadzenia[i].id, 4);
            }
        return -1;
    }
    if (n < 7) return -1;
    for (int i = 0; i < liczba_urzadzen; i++) {
        struct urzadzenie *u = &urzadzenia[i];
        int adres = n > 8 ? p[7] | p[8] << 8 : 0;
        if (!u->obudzone || !pasuje(p, u->klasa, 2)) continue;
        memcpy(odp, u->klasa, 2);
        memcpy(odp + 2, u->id, 4);
        if (p[6] == 2) { /* PrzedstawSie: własne ID albo slot losowany przy obudzeniu */
            if (memcmp(p + 2, u->id, 4) != 0) {
                if (p[5] != u->slot || (u->potwierdzone && memcmp(p + 2, u->potwierdzona_transakcja, 3) == 0)) continue;
                memcpy(u->transakcja, p + 2, 3);
            }
            memcpy(odp + 6, u->nip, 5);
            return 11;
        }
        if (!pasuje(p + 2, u->id, 4)) continue;
        switch (p[6]) {
        case 3: /* OdezwijSie */
            odp[6] = 3;
            return 7;
        case 4: /* Zapisz: [adres LSB, MSB][dane] */
            if (adres == 0xFFFF && n > 9) return specjalna(u, p, n, odp);
            if (n < 9 || adres + n - 9 > PAMIEC) return -1;
            if (adres == 21 && n == 11) /* CheckPIN: rejestr 0 różny od zera, gdy PIN się zgadza */
                u->pamiec[0] = memcmp(p + 9, u->pamiec + 29, 2) == 0;
            else if (adres != 29 || u->pamiec[0]) /* SetPIN tylko po podaniu dobrego PIN */
                memcpy(u->pamiec + adres, p + 9, n - 9);
            memcpy(odp + 6, p + 6, 3);
            return 9;
        case 5: /* Odczytaj: [adres LSB, MSB][liczba] */
            if (n < 10 || adres + p[9] > PAMIEC || p[9] > 55) return -1;
            memcpy(odp + 6, u->pamiec + adres, p[9]);
            return 6 + p[9];
        case 6: /* Wersja */
            memcpy(odp + 6, u->wersja, 2);
            return 8;
        default: /* HejoChceZTobaGadac i nieznane: bez odpowiedzi */
            return -1;
        }
    }
    return -1;
}

/* Komenda puszki: r = raport od komputera, odp = raport zwrotny; zwraca czas oczekiwania radia w ms */
static int puszka(const unsigned char *r, unsigned char *odp)
{
    int n = r[1] > RAPORT - 2 ? RAPORT - 2 : r[1], czekaj = 0;
    const unsigned char *d = r + 2;
    memset(odp, 0, RAPORT);
    odp[0] = r[0];
    wypisz("puszka: raport", r, 2 + n);
    switch (r[0]) {
    case 1: /* WyslijPakiet */
        nadaj(d, n, odp + 3);
        break;
    case 2: { /* WyslijPakietZOdpowiedzia */
        int dl = nadaj(d, n, odp + 3);
        if (dl < 0) { odp[1] = 2; czekaj = timeout_ms; }
        else { odp[2] = (unsigned char)dl; wypisz("radio: odpowiedz", odp + 3, dl); }
        break;
    }
    case 3: /* ResetujRadio */
        memset(rejestry, 0, sizeof rejestry);
        break;
    case 4: /* UstawRejestry: pary [adres][wartość] */
        if (n % 2) { odp[1] = 1; break; }
        for (int i = 0; i < n; i += 2) rejestry[d[i] & 0x7F] = d[i + 1];
        break;
    case 5: /* ZmienRadio */
        if (n != 1 || d[0] > 2) { odp[1] = 1; break; }
        radio = d[0];
        break;
    case 6: /* ZmienTimeOut */
        if (n != 2) { odp[1] = 1; break; }
        timeout_ms = d[0] | d[1] << 8;
        break;
    case 7: /* WlaczSzyfrowanie */
        if (n < 1 || n > 8) { odp[1] = 1; break; }
        szyfrowanie = 1;
        break;
    case 8: /* WylaczSzyfrowanie */
        szyfrowanie = 0;
        break;
    default:
        odp[1] = 1;
    }
    printf("puszka: komenda %d status %d (radio %d, timeout %d ms, szyfrowanie %d)\n", odp[0], odp[1], radio, timeout_ms, szyfrowanie);
    fflush(stdout);
    return czekaj;
}

/* Linia "ID klawisz bateria kanal" -> raport wejściowy przywoływacza */
static void przycisk(const char *linia)
{
    char id[16];
    unsigned klawisz, bateria, kanal;
    unsigned char r[RAPORT] = { 0 };
    if (sscanf(linia, "%15s %u %u %u", id, &klawisz, &bateria, &kanal) != 4 || !hex(id, r + 6, 4) || klawisz > 127) {
        printf("przywolywacz: zla linia: %s\n", linia);
        return;
    }
    r[0] = 1;
    r[1] = 10;
    r[2] = (unsigned char)licznik_przywolywacza;
    r[3] = (unsigned char)(licznik_przywolywacza++ >> 8);
    r[10] = (unsigned char)((bateria ? 0x80 : 0) | klawisz);
    r[11] = (unsigned char)kanal;
    wypisz("przywolywacz: raport", r, 12);
    for (int i = 0; i < 32; i++)
        if (otwarcia[i].uzywane && otwarcia[i].hid == 1) dodaj_raport(&otwarcia[i], r);
}

static int numer(const char *sciezka)
{
    if (strcmp(sciezka, "/hidraw0") == 0) return 0;
    if (strcmp(sciezka, "/hidraw1") == 0) return 1;
    if (strcmp(sciezka, "/przyciski") == 0) return 2;
    if (strcmp(sciezka, "/devices") == 0) return 3;
    return -1;
}

static int a_getattr(const char *sciezka, struct stat *st, struct fuse_file_info *fi)
{
    memset(st, 0, sizeof *st);
    if (strcmp(sciezka, "/") == 0) { st->st_mode = S_IFDIR | 0755; st->st_nlink = 2; return 0; }
    int k = numer(sciezka);
    if (k < 0) return -ENOENT;
    st->st_mode = S_IFREG | (k == 3 ? 0444 : 0666);
    st->st_nlink = 1;
    st->st_size = k == 3 ? (off_t)strlen(opis_urzadzen) : 0;
    return 0;
}

static int a_readdir(const char *sciezka, void *buf, fuse_fill_dir_t wypelnij, off_t o, struct fuse_file_info *fi, enum fuse_readdir_flags fl)
{
    (void)sciezka; (void)o; (void)fi; (void)fl;
    const char *nazwy[] = { ".", "..", "hidraw0", "hidraw1", "przyciski", "devices" };
    for (int i = 0; i < 6; i++) wypelnij(buf, nazwy[i], NULL, 0, 0);
    return 0;
}

static int a_open(const char *sciezka, struct fuse_file_info *fi)
{
    int k = numer(sciezka), i;
    if (k < 0) return -ENOENT;
    fi->direct_io = 1;
    fi->nonseekable = 1;
    if (k > 1) return 0;
    pthread_mutex_lock(&blokada);
    for (i = 0; i < 32 && otwarcia[i].uzywane; i++);
    if (i < 32) {
        memset(&otwarcia[i], 0, sizeof otwarcia[i]);
        otwarcia[i].uzywane = 1;
        otwarcia[i].hid = k;
        fi->fh = i;
    }
    pthread_mutex_unlock(&blokada);
    return i < 32 ? 0 : -EMFILE;
}

static int a_release(const char *sciezka, struct fuse_file_info *fi)
{
    if (numer(sciezka) > 1) return 0;
    pthread_mutex_lock(&blokada);
    if (otwarcia[fi->fh].ph) fuse_pollhandle_destroy(otwarcia[fi->fh].ph);
    otwarcia[fi->fh].ph = NULL;
    otwarcia[fi->fh].uzywane = 0;
    pthread_mutex_unlock(&blokada);
    return 0;
}

static int a_truncate(const char *sciezka, off_t o, struct fuse_file_info *fi) { (void)sciezka; (void)o; (void)fi; return 0; }

static int a_read(const char *sciezka, char *buf, size_t n, off_t o, struct fuse_file_info *fi)
{
    int k = numer(sciezka), wynik = -EAGAIN;
    if (k == 3) {
        size_t dl = strlen(opis_urzadzen);
        if ((size_t)o >= dl) return 0;
        if (n > dl - o) n = dl - o;
        memcpy(buf, opis_urzadzen + o, n);
        return (int)n;
    }
    if (k > 1) return 0;
    pthread_mutex_lock(&blokada);
    struct otwarcie *h = &otwarcia[fi->fh];
    if (h->ile > 0) {
        wynik = n < RAPORT ? (int)n : RAPORT;
        memcpy(buf, h->kolejka[h->poczatek], wynik);
        h->poczatek = (h->poczatek + 1) % 32;
        h->ile--;
    }
    pthread_mutex_unlock(&blokada);
    return wynik;
}

static int a_write(const char *sciezka, const char *buf, size_t n, off_t o, struct fuse_file_info *fi)
{
    (void)o;
    int k = numer(sciezka);
    unsigned char r[RAPORT] = { 0 }, odp[RAPORT];
    if (k == 2) {
        char *tekst = strndup(buf, n), *zapis = NULL;
        pthread_mutex_lock(&blokada);
        for (char *l = strtok_r(tekst, "\n", &zapis); l; l = strtok_r(NULL, "\n", &zapis)) przycisk(l);
        pthread_mutex_unlock(&blokada);
        free(tekst);
        return (int)n;
    }
    if (k < 0 || k > 1) return -EACCES;
    /* HidSharp pisze 65 bajtów: bajt 0 to numer raportu 0 */
    const char *d = n == RAPORT + 1 ? buf + 1 : buf;
    memcpy(r, d, n - (d - buf) < RAPORT ? n - (d - buf) : RAPORT);
    if (k == 1) {
        wypisz("przywolywacz: potwierdzenie", r, 12);
        printf("przywolywacz: komenda %d rozmiar %d licznik %d bajty4-5 %02X %02X ID %02X%02X%02X%02X bateria %d klawisz %d kanal %d\n",
               r[0], r[1], r[2] | r[3] << 8, r[4], r[5], r[6], r[7], r[8], r[9], r[10] >> 7, r[10] & 127, r[11]);
        fflush(stdout);
        return (int)n;
    }
    pthread_mutex_lock(&blokada);
    int czekaj = puszka(r, odp);
    pthread_mutex_unlock(&blokada);
    if (czekaj) usleep(czekaj * 1000); /* odpowiedź radiowa nie przyszła w czasie timeoutu */
    pthread_mutex_lock(&blokada);
    dodaj_raport(&otwarcia[fi->fh], odp);
    pthread_mutex_unlock(&blokada);
    return (int)n;
}

static int a_ioctl(const char *sciezka, unsigned int cmd, void *arg, struct fuse_file_info *fi, unsigned int fl, void *dane)
{
    (void)arg; (void)fi; (void)fl;
    int k = numer(sciezka);
    if (k < 0 || k > 1) return -ENOTTY;
    if (cmd == HIDIOCGRDESCSIZE) { *(int *)dane = sizeof deskryptor; return 0; }
    if (cmd == HIDIOCGRDESC) {
        struct hidraw_report_descriptor *rd = dane;
        rd->size = sizeof deskryptor;
        memcpy(rd->value, deskryptor, sizeof deskryptor);
        return 0;
    }
    return -ENOTTY;
}

static int a_poll(const char *sciezka, struct fuse_file_info *fi, struct fuse_pollhandle *ph, unsigned *zdarzenia)
{
    int k = numer(sciezka);
    *zdarzenia = POLLOUT;
    if (k < 0 || k > 1) { if (ph) fuse_pollhandle_destroy(ph); return 0; }
    pthread_mutex_lock(&blokada);
    if (!otwarcia[fi->fh].czyta) {
        otwarcia[fi->fh].czyta = 1;
        printf("hidraw%d: otwarty do czytania\n", k);
        fflush(stdout);
    }
    if (ph) {
        if (otwarcia[fi->fh].ph) fuse_pollhandle_destroy(otwarcia[fi->fh].ph);
        otwarcia[fi->fh].ph = ph;
    }
    if (otwarcia[fi->fh].ile > 0) *zdarzenia |= POLLIN;
    pthread_mutex_unlock(&blokada);
    return 0;
}

static const struct fuse_operations operacje = {
    .getattr = a_getattr, .readdir = a_readdir, .open = a_open, .release = a_release, .truncate = a_truncate,
    .read = a_read, .write = a_write, .ioctl = a_ioctl, .poll = a_poll,
};

int main(int argc, char *argv[])
{
    if (argc != 3) { fprintf(stderr, "uzycie: %s <katalog_montowania> <plik_urzadzen>\n", argv[0]); return 1; }
    srand((unsigned)time(NULL) ^ (unsigned)getpid());
    wczytaj_urzadzenia(argv[2]);
    char *args[] = { argv[0], "-f", "-o", "auto_unmount", argv[1], NULL };
    return fuse_main(5, args, &operacje, NULL);
}
