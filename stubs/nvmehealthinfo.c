/* Stand-in for the vendor's NVMe health library NVMEHealthInfox64.dll and the drives behind it.
 * The drives' self-test logs are read from the text file named by NVME_STANDIN_FILE, one line
 * for each entry, fields separated by '|':
 *   DeviceID|SN|SpecVersion|PowerOnHour|Result|Segment|ValidDiagnostic|StatusCode|StatusCodeType|TestOperation|FailingLBA|NSID
 * A line of only DeviceID|SN|SpecVersion lists a drive without entries. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef unsigned short *BSTR;

typedef struct
{
    int PowerOnHourST, Result, Segment, ValidDiagnostic, StatusCode, StatusCodeType, IsEntryUsed;
    char TestOperation[16];
    char FailingLBA[16];
    char NSID[8];
} NVMESelfTestHealth;

typedef struct
{
    int DRIVEFOUND;
    char SN[24];
    char NVMESpecVersion[16];
    NVMESelfTestHealth SelfTestData[20];
} NVMESelfTestHealthData;

_Static_assert(sizeof(NVMESelfTestHealthData) == 1404, "layout of NVMESelfTestHealthData");

/* Splits line at '|' in place, keeping empty fields; returns the number of fields. */
static int split(char *line, char **fields, int max)
{
    int count = 0;
    line[strcspn(line, "\r\n")] = '\0';
    for (char *field = line; field && count < max; count++)
    {
        fields[count] = field;
        field = strchr(field, '|');
        if (field)
            *field++ = '\0';
    }
    return count;
}

BSTR GetNvmeSelfTestDataSource(const char *driveName, BSTR *error, BSTR *minVersion, NVMESelfTestHealthData *data)
{
    char line[512];
    char *fields[12];
    const char *path = getenv("NVME_STANDIN_FILE");
    FILE *file = path ? fopen(path, "r") : NULL;
    int used = 0;

    (void)minVersion;
    *error = NULL;
    memset(data, 0, sizeof(*data));
    while (file && fgets(line, sizeof(line), file))
    {
        int count = split(line, fields, 12);
        if (count < 3 || strcmp(fields[0], driveName) != 0)
            continue;
        data->DRIVEFOUND = 1;
        snprintf(data->SN, sizeof(data->SN), "%s", fields[1]);
        snprintf(data->NVMESpecVersion, sizeof(data->NVMESpecVersion), "%s", fields[2]);
        if (count < 12 || used == 20)
            continue;
        NVMESelfTestHealth *entry = &data->SelfTestData[used++];
        entry->PowerOnHourST = atoi(fields[3]);
        entry->Result = atoi(fields[4]);
        entry->Segment = atoi(fields[5]);
        entry->ValidDiagnostic = atoi(fields[6]);
        entry->StatusCode = atoi(fields[7]);
        entry->StatusCodeType = atoi(fields[8]);
        entry->IsEntryUsed = 1;
        snprintf(entry->TestOperation, sizeof(entry->TestOperation), "%s", fields[9]);
        snprintf(entry->FailingLBA, sizeof(entry->FailingLBA), "%s", fields[10]);
        snprintf(entry->NSID, sizeof(entry->NSID), "%s", fields[11]);
    }
    if (file)
        fclose(file);
    return NULL;
}
