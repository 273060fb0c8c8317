/* Stand-in for the one Windows kernel32 call that ConfigNxLib makes (GetPrivateProfileString), so that
 * the INI settings load under Mono on Linux. Mono loads it as libkernel32.so for DllImport("kernel32").
 * Written from the caller: section and key matched case-insensitively (first match wins), key and value
 * trimmed, one pair of surrounding quotes dropped, lines starting with ';' ignored, the default returned
 * when the file, section or key is absent, the value copied into the caller's buffer and cut to its
 * size (terminating null included), and the number of characters copied returned. */
#include <ctype.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

static int copy_out(const char *value, char *ret, int size)
{
    int n = (int)strlen(value);
    if (size <= 0) return 0;
    if (n > size - 1) n = size - 1;
    memcpy(ret, value, n);
    ret[n] = '\0';
    return n;
}

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *path)
{
    char line[8192];
    int in_section = 0;
    FILE *f = path ? fopen(path, "r") : NULL;
    if (!f) return copy_out(def ? def : "", ret, size);
    while (fgets(line, sizeof line, f)) {
        char *s = trim(line), *eq, *val;
        size_t n;
        if (*s == ';' || *s == '\0') continue;
        if (*s == '[') {
            char *close = strchr(s, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(s + 1), section) == 0;
            continue;
        }
        if (!in_section || !(eq = strchr(s, '='))) continue;
        *eq = '\0';
        if (strcasecmp(trim(s), key) != 0) continue;
        val = trim(eq + 1);
        n = strlen(val);
        if (n >= 2 && (val[0] == '"' || val[0] == '\'') && val[n - 1] == val[0]) {
            val[n - 1] = '\0';
            val++;
        }
        fclose(f);
        return copy_out(val, ret, size);
    }
    fclose(f);
    return copy_out(def ? def : "", ret, size);
}
