/*
 * Stand-in for the native pinyin engine ISogou.dll, which can't be had here. It keeps a plain word list
 * in memory: InitSogo loads "words.txt" from the folder it is given, lines of "pinyin<TAB>Han text" in
 * UTF-8, in the order the candidates come in. Pinyin matches when it is equal once the "'" separators
 * are left out of both. Pages are numbered from 0: page p holds matches p*size to p*size+size-1.
 *
 * Mono on Linux does not marshal [return: MarshalAs(UnmanagedType.SafeArray)] string[]: it takes the
 * returned pointer as the managed array itself. So GetListByPY and GetAssociate build that string[] with
 * Mono's embedding API and return it, each element "Han text--pinyin" as the wrapper parses it.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <mono/jit/jit.h>
#include <mono/metadata/object.h>

typedef struct {
    char *han;
    char *pinyin;
} Word;

static Word *words;
static int word_count;

/* A UTF-16 argument as UTF-8, through a managed string; free it with mono_free. */
static char *to_utf8(const mono_unichar2 *text)
{
    int length = 0;
    while (text[length])
        length++;
    return mono_string_to_utf8(mono_string_new_utf16(mono_domain_get(), text, length));
}

static int same_pinyin(const char *a, const char *b)
{
    for (;;) {
        while (*a == '\'')
            a++;
        while (*b == '\'')
            b++;
        if (*a != *b)
            return 0;
        if (!*a)
            return 1;
        a++;
        b++;
    }
}

static MonoArray *to_array(Word **found, int count)
{
    MonoDomain *domain = mono_domain_get();
    MonoArray *array = mono_array_new(domain, mono_get_string_class(), count);
    for (int i = 0; i < count; i++) {
        size_t size = strlen(found[i]->han) + strlen(found[i]->pinyin) + 3;
        char *entry = malloc(size);
        snprintf(entry, size, "%s--%s", found[i]->han, found[i]->pinyin);
        mono_array_setref(array, i, mono_string_new(domain, entry));
        free(entry);
    }
    return array;
}

static void clear_words(void)
{
    for (int i = 0; i < word_count; i++) {
        free(words[i].han);
        free(words[i].pinyin);
    }
    free(words);
    words = NULL;
    word_count = 0;
}

static void insert_word(int index, const char *han, const char *pinyin)
{
    words = realloc(words, (word_count + 1) * sizeof(Word));
    memmove(words + index + 1, words + index, (word_count - index) * sizeof(Word));
    words[index].han = strdup(han);
    words[index].pinyin = strdup(pinyin);
    word_count++;
}

/* 0 when the word list was loaded, 1 when the folder has none. */
int InitSogo(const mono_unichar2 *folder)
{
    char *path8 = to_utf8(folder);
    size_t size = strlen(path8) + sizeof("/words.txt");
    char *path = malloc(size);
    snprintf(path, size, "%s/words.txt", path8);
    mono_free(path8);
    FILE *file = fopen(path, "r");
    free(path);
    if (!file)
        return 1;

    clear_words();
    char line[1024];
    while (fgets(line, sizeof line, file)) {
        line[strcspn(line, "\r\n")] = 0;
        char *tab = strchr(line, '\t');
        if (!tab || tab == line || !tab[1])
            continue;
        *tab = 0;
        insert_word(word_count, tab + 1, line);
    }
    fclose(file);
    return 0;
}

int UnInitSogo(void)
{
    clear_words();
    return 0;
}

MonoArray *GetListByPY(const mono_unichar2 *pinyin, int page, int size)
{
    char *query = to_utf8(pinyin);
    Word **found = malloc((size > 0 ? size : 1) * sizeof(Word *));
    int count = 0, match = 0;
    for (int i = 0; i < word_count && count < size; i++) {
        if (same_pinyin(words[i].pinyin, query) && match++ >= page * size)
            found[count++] = &words[i];
    }
    mono_free(query);
    MonoArray *array = to_array(found, count);
    free(found);
    return array;
}

/* The words that start with the Han text, leaving out its own entry; at most size of them. */
MonoArray *GetAssociate(const mono_unichar2 *han, const mono_unichar2 *pinyin, int han_length, int size)
{
    char *prefix = to_utf8(han);
    size_t prefix_size = strlen(prefix);
    Word **found = malloc((size > 0 ? size : 1) * sizeof(Word *));
    int count = 0;
    for (int i = 0; i < word_count && count < size; i++) {
        if (strncmp(words[i].han, prefix, prefix_size) == 0 && words[i].han[prefix_size])
            found[count++] = &words[i];
    }
    mono_free(prefix);
    MonoArray *array = to_array(found, count);
    free(found);
    return array;
}

/* Adds the word, or moves it, to the front of the list. */
int LearnWord(const mono_unichar2 *han, const mono_unichar2 *pinyin, int han_length)
{
    char *han8 = to_utf8(han);
    char *pinyin8 = to_utf8(pinyin);
    for (int i = 0; i < word_count; i++) {
        if (strcmp(words[i].han, han8) == 0 && same_pinyin(words[i].pinyin, pinyin8)) {
            Word word = words[i];
            memmove(words + 1, words, i * sizeof(Word));
            words[0] = word;
            mono_free(han8);
            mono_free(pinyin8);
            return 0;
        }
    }
    insert_word(0, han8, pinyin8);
    mono_free(han8);
    mono_free(pinyin8);
    return 0;
}
