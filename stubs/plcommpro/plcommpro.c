/*
 * A stand-in for ZKTeco's PullSDK (plcommpro.dll) and the InBio / C3 panel behind it; not the maker's code.
 * It has only the functions that ZKInBioConnector calls, with the signatures of its DllImports. The panel
 * keeps its tables and parameters in memory, one panel per IPv4 address for the life of the process, so
 * they outlive Disconnect; there is no network. plcommpro.targets builds it as plcommpro.dll.so, the name
 * under which .NET on Linux looks for [DllImport("plcommpro.dll")].
 */
#include <arpa/inet.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define MAX_FIELDS 32

typedef struct
{
    const char *name;
    const char *fields[MAX_FIELDS];
    const char *keys[4];
} table_def;

static const table_def tables[] =
{
    { "user", { "CardNo", "Pin", "Password", "Group", "StartTime", "EndTime", "SuperAuthorize" }, { "Pin" } },
    { "userauthorize", { "Pin", "AuthorizeTimezoneId", "AuthorizeDoorId" }, { "Pin", "AuthorizeTimezoneId", "AuthorizeDoorId" } },
    { "holiday", { "Holiday", "HolidayType", "Loop" }, { "Holiday" } },
    { "timezone", { "TimezoneId", "SunTime1", "SunTime2", "SunTime3", "MonTime1", "MonTime2", "MonTime3",
        "TueTime1", "TueTime2", "TueTime3", "WedTime1", "WedTime2", "WedTime3", "ThuTime1", "ThuTime2", "ThuTime3",
        "FriTime1", "FriTime2", "FriTime3", "SatTime1", "SatTime2", "SatTime3", "Hol1Time1", "Hol1Time2", "Hol1Time3",
        "Hol2Time1", "Hol2Time2", "Hol2Time3", "Hol3Time1", "Hol3Time2", "Hol3Time3" }, { "TimezoneId" } },
    { "transaction", { "Cardno", "Pin", "Verified", "DoorID", "EventType", "InOutState", "Time_second" }, { NULL } },
    { "firstcard", { "Index", "DoorID", "Pin", "TimezoneID" }, { "Index" } },
    { "multimcard", { "Index", "DoorId", "Group1", "Group2", "Group3", "Group4", "Group5" }, { "Index" } },
    { "inoutfun", { "Index", "EventType", "InAddr", "OutType", "OutAddr", "OutTime", "Reserved" }, { "Index" } },
    { "templatev10", { "Size", "UID", "Pin", "FingerID", "Valid", "Template", "Resverd", "EndTag" }, { "Pin", "FingerID" } }
};

#define TABLE_COUNT ((int)(sizeof tables / sizeof tables[0]))
#define TRANSACTION 4

/* What SetDeviceParam keeps, stored as a table of its own. */
static const table_def param_def = { "", { "Name", "Value" }, { "Name" } };

typedef struct
{
    char *values[MAX_FIELDS];   /* NULL: never set, reads as 0 */
    int reported;               /* a transaction already given by GetRTLog */
} record;

typedef struct
{
    record *records;
    int count;
} table;

typedef struct
{
    char address[INET_ADDRSTRLEN];
    table tables[TABLE_COUNT];
    table params;
} panel;

typedef struct
{
    panel *panel;
    int open;
} handle;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static panel **panels;
static int panel_count;
static handle *handles;
static int handle_count;

/* A handle is its index in handles plus one, so a stale or made-up one is caught, never followed. */
static panel *open_panel(void *h)
{
    intptr_t index = (intptr_t)h - 1;

    return index >= 0 && index < handle_count && handles[index].open ? handles[index].panel : NULL;
}

static int table_index(const char *name)
{
    for (int t = 0; name && t < TABLE_COUNT; t++)
    {
        if (strcmp(tables[t].name, name) == 0)
        {
            return t;
        }
    }
    return -1;
}

static int field_index(const table_def *def, const char *name)
{
    for (int f = 0; f < MAX_FIELDS && def->fields[f]; f++)
    {
        if (strcmp(def->fields[f], name) == 0)
        {
            return f;
        }
    }
    return -1;
}

static const char *value_of(const record *r, int field)
{
    return r->values[field] ? r->values[field] : "0";
}

/* Reads "Field=Value" pairs joined by tabs into values; returns how many it set, or -1 when a pair has no
   '=' or names a field that the table does not have (those pairs are left out). */
static int parse_pairs(const table_def *def, const char *text, char **values)
{
    char *copy = strdup(text ? text : ""), *save, *pair;
    int set = 0, bad = 0;

    for (pair = strtok_r(copy, "\t", &save); pair; pair = strtok_r(NULL, "\t", &save))
    {
        char *equals = strchr(pair, '=');
        int field;

        if (!equals)
        {
            bad = 1;
            continue;
        }
        *equals = '\0';
        field = field_index(def, pair);
        if (field < 0)
        {
            bad = 1;
            continue;
        }
        free(values[field]);
        values[field] = strdup(equals + 1);
        set++;
    }
    free(copy);
    return bad ? -1 : set;
}

/* A filter is "Field=Value" conditions joined by tabs; empty or "*" matches every record. */
static int parse_filter(const table_def *def, const char *filter, char **conditions)
{
    if (!filter || strcmp(filter, "*") == 0)
    {
        return 0;
    }
    return parse_pairs(def, filter, conditions);
}

static int matches(const record *r, char **conditions)
{
    for (int f = 0; f < MAX_FIELDS; f++)
    {
        if (conditions[f] && strcmp(value_of(r, f), conditions[f]) != 0)
        {
            return 0;
        }
    }
    return 1;
}

static void free_values(char **values)
{
    for (int f = 0; f < MAX_FIELDS; f++)
    {
        free(values[f]);
        values[f] = NULL;
    }
}

/* Updates the record whose key fields equal those of values, else appends values as a new record. */
static void store(table *t, const table_def *def, char **values)
{
    record *r = NULL;

    for (int i = 0; def->keys[0] && !r && i < t->count; i++)
    {
        r = &t->records[i];
        for (int k = 0; k < 4 && def->keys[k] && r; k++)
        {
            int field = field_index(def, def->keys[k]);

            if (strcmp(value_of(r, field), values[field] ? values[field] : "0") != 0)
            {
                r = NULL;
            }
        }
    }
    if (!r)
    {
        t->records = realloc(t->records, (t->count + 1) * sizeof(record));
        r = &t->records[t->count++];
        memset(r, 0, sizeof(record));
    }
    for (int f = 0; f < MAX_FIELDS; f++)
    {
        if (values[f])
        {
            free(r->values[f]);
            r->values[f] = values[f];
            values[f] = NULL;
        }
    }
}

/* The fields that GetDeviceData writes: the names joined by tabs, or every field for "" or "*"; -1 when
   a name is not a field of the table. */
static int select_columns(const table_def *def, const char *names, int *columns)
{
    char *copy, *save, *name;
    int count = 0;

    if (!names || !*names || strcmp(names, "*") == 0)
    {
        for (; count < MAX_FIELDS && def->fields[count]; count++)
        {
            columns[count] = count;
        }
        return count;
    }
    copy = strdup(names);
    for (name = strtok_r(copy, "\t", &save); name && count >= 0 && count < MAX_FIELDS; name = strtok_r(NULL, "\t", &save))
    {
        columns[count] = field_index(def, name);
        count = columns[count] < 0 ? -1 : count + 1;
    }
    free(copy);
    return count;
}

/* Appends text to buffer when it fits with room left for the closing NUL. */
static int append(char *buffer, int size, int *length, const char *text)
{
    int n = (int)strlen(text);

    if (*length + n + 1 > size)
    {
        return -1;
    }
    memcpy(buffer + *length, text, n);
    *length += n;
    return 0;
}

/* Appends the given fields of a record, joined by commas, and the line's end. */
static int append_line(char *buffer, int size, int *length, const record *r, const int *columns, int count)
{
    for (int c = 0; c < count; c++)
    {
        if ((c > 0 && append(buffer, size, length, ",") < 0) || append(buffer, size, length, value_of(r, columns[c])) < 0)
        {
            return -1;
        }
    }
    return append(buffer, size, length, "\r\n");
}

void *Connect(const char *parameters)
{
    char *copy = strdup(parameters ? parameters : ""), *save, *item;
    char address[INET_ADDRSTRLEN] = "";
    struct in_addr parsed;
    panel *p = NULL;

    for (item = strtok_r(copy, ",", &save); item; item = strtok_r(NULL, ",", &save))
    {
        if (strncmp(item, "ipaddress=", 10) == 0 && strlen(item + 10) < sizeof address)
        {
            strcpy(address, item + 10);
        }
    }
    free(copy);
    if (inet_pton(AF_INET, address, &parsed) != 1)
    {
        return NULL;
    }

    pthread_mutex_lock(&lock);
    for (int i = 0; i < panel_count && !p; i++)
    {
        if (strcmp(panels[i]->address, address) == 0)
        {
            p = panels[i];
        }
    }
    if (!p)
    {
        p = calloc(1, sizeof(panel));
        strcpy(p->address, address);
        panels = realloc(panels, (panel_count + 1) * sizeof(panel *));
        panels[panel_count++] = p;
    }
    handles = realloc(handles, (handle_count + 1) * sizeof(handle));
    handles[handle_count].panel = p;
    handles[handle_count].open = 1;
    handle_count++;
    pthread_mutex_unlock(&lock);
    return (void *)(intptr_t)handle_count;
}

void Disconnect(void *h)
{
    pthread_mutex_lock(&lock);
    if (open_panel(h))
    {
        handles[(intptr_t)h - 1].open = 0;
    }
    pthread_mutex_unlock(&lock);
}

/* Records joined by "\r\n", each "Field=Value" pairs joined by tabs. */
int SetDeviceData(void *h, const char *tablename, const char *data, const char *options)
{
    panel *p;
    int t, result = -1;

    pthread_mutex_lock(&lock);
    p = open_panel(h);
    t = table_index(tablename);
    if (p && t >= 0)
    {
        char *copy = strdup(data ? data : ""), *save, *line;

        for (line = strtok_r(copy, "\r\n", &save); line; line = strtok_r(NULL, "\r\n", &save))
        {
            char *values[MAX_FIELDS] = { 0 };

            parse_pairs(&tables[t], line, values);
            store(&p->tables[t], &tables[t], values);
        }
        free(copy);
        result = 0;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Writes a header line of the field names, then a line for each record that the filter matches, each
   ending in "\r\n", then a NUL; returns the number of records, negative when they do not fit. */
int GetDeviceData(void *h, char *buffer, int buffersize, const char *tablename, const char *filename, const char *filter, const char *options)
{
    char *conditions[MAX_FIELDS] = { 0 };
    record header = { { 0 }, 0 };
    int columns[MAX_FIELDS], column_count, length = 0, t, result = -1;
    panel *p;

    pthread_mutex_lock(&lock);
    p = open_panel(h);
    t = table_index(tablename);
    if (p && t >= 0 && parse_filter(&tables[t], filter, conditions) >= 0
        && (column_count = select_columns(&tables[t], filename, columns)) >= 0)
    {
        /* the header is written as a record whose values are the field names */
        for (int f = 0; f < MAX_FIELDS; f++)
        {
            header.values[f] = (char *)tables[t].fields[f];
        }
        result = append_line(buffer, buffersize, &length, &header, columns, column_count);
        for (int i = 0; result >= 0 && i < p->tables[t].count; i++)
        {
            if (matches(&p->tables[t].records[i], conditions))
            {
                result = append_line(buffer, buffersize, &length, &p->tables[t].records[i], columns, column_count) < 0 ? -1 : result + 1;
            }
        }
        if (result >= 0)
        {
            buffer[length] = '\0';
        }
    }
    free_values(conditions);
    pthread_mutex_unlock(&lock);
    return result;
}

/* Deletes the records that the filter matches. */
int DeleteDeviceData(void *h, const char *tablename, const char *data, const char *options)
{
    char *conditions[MAX_FIELDS] = { 0 };
    panel *p;
    int t, result = -1;

    pthread_mutex_lock(&lock);
    p = open_panel(h);
    t = table_index(tablename);
    if (p && t >= 0 && parse_filter(&tables[t], data, conditions) >= 0)
    {
        table *records = &p->tables[t];
        int kept = 0;

        for (int i = 0; i < records->count; i++)
        {
            if (matches(&records->records[i], conditions))
            {
                free_values(records->records[i].values);
            }
            else
            {
                records->records[kept++] = records->records[i];
            }
        }
        records->count = kept;
        result = 0;
    }
    free_values(conditions);
    pthread_mutex_unlock(&lock);
    return result;
}

/* "Name=Value" items joined by commas, which the panel keeps; negative when an item has no '='. */
int SetDeviceParam(void *h, const char *itemvalues)
{
    panel *p;
    int result = -1;

    pthread_mutex_lock(&lock);
    p = open_panel(h);
    if (p)
    {
        char *copy = strdup(itemvalues ? itemvalues : ""), *save, *item;

        result = 0;
        for (item = strtok_r(copy, ",", &save); item; item = strtok_r(NULL, ",", &save))
        {
            char *equals = strchr(item, '=');
            char *values[MAX_FIELDS] = { 0 };

            if (!equals)
            {
                result = -1;
                continue;
            }
            values[0] = strndup(item, equals - item);
            values[1] = strdup(equals + 1);
            store(&p->params, &param_def, values);
        }
        free(copy);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Operation 1 drives output param2 of door param1 for param3 seconds (doors 1 to 4); 3 restarts the panel. */
int ControlDevice(void *h, int operationid, int param1, int param2, int param3, int param4, const char *options)
{
    int result = -1;

    pthread_mutex_lock(&lock);
    if (open_panel(h) && ((operationid == 1 && param1 >= 1 && param1 <= 4) || operationid == 3))
    {
        result = 0;
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Each transaction added since the last call, once: "time,Pin,Cardno,DoorID,EventType,InOutState,Verified",
   as many whole lines as fit, then a NUL; returns the number of lines. */
int GetRTLog(void *h, char *buffer, int buffersize)
{
    static const int columns[] = { 1, 0, 3, 4, 5, 2 };
    panel *p;
    int length = 0, result = -1;

    pthread_mutex_lock(&lock);
    p = open_panel(h);
    if (p && buffersize > 0)
    {
        table *log = &p->tables[TRANSACTION];

        result = 0;
        for (int i = 0; i < log->count; i++)
        {
            record *r = &log->records[i];
            long seconds = atol(value_of(r, 6));
            int start = length, ss, nn, hh, dd, mm;
            char time[48];

            if (r->reported)
            {
                continue;
            }
            /* the panel's encoding, as SetDeviceTime writes it and GetGeneralLogData reads it */
            ss = seconds % 60;
            seconds /= 60;
            nn = seconds % 60;
            seconds /= 60;
            hh = seconds % 24;
            seconds /= 24;
            dd = seconds % 31 + 1;
            seconds /= 31;
            mm = seconds % 12 + 1;
            seconds /= 12;
            snprintf(time, sizeof time, "%04ld-%02d-%02d %02d:%02d:%02d,", seconds + 2000, mm, dd, hh, nn, ss);
            if (append(buffer, buffersize, &length, time) < 0 || append_line(buffer, buffersize, &length, r, columns, 6) < 0)
            {
                length = start;
                break;
            }
            r->reported = 1;
            result++;
        }
        buffer[length] = '\0';
    }
    pthread_mutex_unlock(&lock);
    return result;
}
