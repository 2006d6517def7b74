/*
 * Stand-in for the Windows print spooler (winspool.drv), which this Linux machine lacks.
 * It exports only the functions SpoolerWindows calls. The printers are the subfolders of the
 * folder named by the environment variable WINSPOOL_IMPRESSORAS; each document's bytes land in
 * a new file (<pid>-<n>.prn) in its printer's folder. Errors set errno to the Windows code, which
 * .NET reads as the last P/Invoke error. Built by winspool.targets as libwinspool.drv.so.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define ERRO_NOME_INVALIDO 1801     /* ERROR_INVALID_PRINTER_NAME */
#define ERRO_HANDLE_INVALIDO 6      /* ERROR_INVALID_HANDLE */
#define ERRO_NIVEL_INVALIDO 124     /* ERROR_INVALID_LEVEL */
#define ERRO_BUFFER_INSUFICIENTE 122
#define ERRO_ESCRITA 29             /* ERROR_WRITE_FAULT */

typedef uint16_t wchar;

typedef struct { wchar *nome_documento; wchar *arquivo_saida; wchar *tipo_dados; } doc_info_1;
typedef struct { wchar *nome_impressora; wchar *nome_servidor; uint32_t atributos; } printer_info_4;
typedef struct { char pasta[4096]; FILE *arquivo; } impressora;

static int contador;

/* UTF-16 (só o plano básico) para UTF-8. */
static void para_utf8(const wchar *origem, char *destino, size_t tamanho)
{
    size_t n = 0;
    for (; origem && *origem && n + 4 < tamanho; origem++) {
        unsigned c = *origem;
        if (c < 0x80) destino[n++] = (char)c;
        else if (c < 0x800) { destino[n++] = (char)(0xC0 | (c >> 6)); destino[n++] = (char)(0x80 | (c & 0x3F)); }
        else { destino[n++] = (char)(0xE0 | (c >> 12)); destino[n++] = (char)(0x80 | ((c >> 6) & 0x3F)); destino[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    destino[n] = 0;
}

/* UTF-8 para UTF-16; devolve quantas unidades, com o terminador, o texto ocupa. */
static size_t para_utf16(const unsigned char *origem, wchar *destino)
{
    size_t n = 0;
    while (*origem) {
        unsigned c = *origem++;
        if (c >= 0xE0 && origem[0] && origem[1]) { c = ((c & 0x0F) << 12) | ((origem[0] & 0x3F) << 6) | (origem[1] & 0x3F); origem += 2; }
        else if (c >= 0xC0 && origem[0]) { c = ((c & 0x1F) << 6) | (origem[0] & 0x3F); origem += 1; }
        if (destino) destino[n] = (wchar)c;
        n++;
    }
    if (destino) destino[n] = 0;
    return n + 1;
}

static const char *pasta_impressoras(void)
{
    const char *pasta = getenv("WINSPOOL_IMPRESSORAS");
    return pasta && *pasta ? pasta : NULL;
}

int OpenPrinterW(const wchar *nome, void **saida, void *padroes)
{
    (void)padroes;
    const char *raiz = pasta_impressoras();
    char nome8[1024];
    struct stat info;
    para_utf8(nome, nome8, sizeof nome8);
    *saida = NULL;
    if (!raiz || !nome8[0] || strchr(nome8, '/') || !strcmp(nome8, ".") || !strcmp(nome8, "..")) { errno = ERRO_NOME_INVALIDO; return 0; }
    impressora *i = calloc(1, sizeof *i);
    snprintf(i->pasta, sizeof i->pasta, "%s/%s", raiz, nome8);
    if (stat(i->pasta, &info) != 0 || !S_ISDIR(info.st_mode)) { free(i); errno = ERRO_NOME_INVALIDO; return 0; }
    *saida = i;
    return 1;
}

int StartDocPrinterW(impressora *i, uint32_t nivel, const doc_info_1 *documento)
{
    char caminho[4200];
    if (!i) { errno = ERRO_HANDLE_INVALIDO; return 0; }
    if (nivel != 1 || !documento) { errno = ERRO_NIVEL_INVALIDO; return 0; }
    int trabalho = ++contador;
    snprintf(caminho, sizeof caminho, "%s/%ld-%d.prn", i->pasta, (long)getpid(), trabalho);
    i->arquivo = fopen(caminho, "wb");
    if (!i->arquivo) { errno = ERRO_ESCRITA; return 0; }
    return trabalho;
}

int StartPagePrinter(impressora *i) { if (!i || !i->arquivo) { errno = ERRO_HANDLE_INVALIDO; return 0; } return 1; }

int WritePrinter(impressora *i, const void *dados, uint32_t tamanho, uint32_t *escritos)
{
    if (!i || !i->arquivo) { errno = ERRO_HANDLE_INVALIDO; return 0; }
    *escritos = (uint32_t)fwrite(dados, 1, tamanho, i->arquivo);
    if (*escritos != tamanho) { errno = ERRO_ESCRITA; return 0; }
    return 1;
}

int EndPagePrinter(impressora *i) { return StartPagePrinter(i); }

int EndDocPrinter(impressora *i)
{
    if (!i || !i->arquivo) { errno = ERRO_HANDLE_INVALIDO; return 0; }
    int ok = fclose(i->arquivo) == 0;
    i->arquivo = NULL;
    if (!ok) errno = ERRO_ESCRITA;
    return ok;
}

int ClosePrinter(impressora *i)
{
    if (!i) { errno = ERRO_HANDLE_INVALIDO; return 0; }
    if (i->arquivo) fclose(i->arquivo);
    free(i);
    return 1;
}

static int so_pastas(const struct dirent *e) { return e->d_name[0] != '.'; }

int EnumPrintersW(uint32_t filtro, const wchar *nome, uint32_t nivel, unsigned char *buffer, uint32_t tamanho,
                  uint32_t *necessario, uint32_t *quantidade)
{
    (void)filtro; (void)nome;
    const char *raiz = pasta_impressoras();
    struct dirent **lista = NULL;
    struct stat info;
    char caminho[4200];
    int n = raiz ? scandir(raiz, &lista, so_pastas, alphasort) : 0, pastas = 0;
    size_t bytes = 0;
    *necessario = 0; *quantidade = 0;
    if (nivel != 4) { errno = ERRO_NIVEL_INVALIDO; return 0; }
    if (n < 0) n = 0;
    for (int k = 0; k < n; k++) {
        snprintf(caminho, sizeof caminho, "%s/%s", raiz, lista[k]->d_name);
        if (stat(caminho, &info) == 0 && S_ISDIR(info.st_mode)) { pastas++; bytes += para_utf16((unsigned char *)lista[k]->d_name, NULL) * sizeof(wchar); }
        else { free(lista[k]); lista[k] = NULL; }
    }
    bytes += pastas * sizeof(printer_info_4);
    *necessario = (uint32_t)bytes;
    if (tamanho < bytes || (!buffer && bytes > 0)) {
        for (int k = 0; k < n; k++) free(lista[k]);
        free(lista);
        errno = ERRO_BUFFER_INSUFICIENTE;
        return 0;
    }
    /* As estruturas vêm primeiro; os nomes, em seguida, no mesmo buffer. */
    printer_info_4 *infos = (printer_info_4 *)buffer;
    wchar *texto = (wchar *)(buffer + pastas * sizeof(printer_info_4));
    for (int k = 0, j = 0; k < n; k++) {
        if (!lista[k]) continue;
        infos[j].nome_impressora = texto;
        infos[j].nome_servidor = NULL;
        infos[j].atributos = 0x40; /* PRINTER_ATTRIBUTE_LOCAL */
        texto += para_utf16((unsigned char *)lista[k]->d_name, texto);
        free(lista[k]);
        j++;
    }
    free(lista);
    *quantidade = (uint32_t)pastas;
    return 1;
}
