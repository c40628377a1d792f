/* Stand-in for the native webcam gateway library, JalteTor.WebcamGateway.dll. There is no camera,
   preview renderer, graphics adapter or USB port behind it: it simulates a machine described by
   the text file named by JALTETOR_STUB_DEVICES, read when an object is created (a missing
   variable or file is a machine with nothing on it), one item a line:
     gpu ID FEATURE_LEVEL DEDICATED_VIDEO DEDICATED_SYSTEM SHARED_SYSTEM LABEL
     usb ID DEVICE_CLASS HUB PORT SPEED FLAGS INTERFACES LABEL
     option SETTING_ID OPTION_ID LABEL
   A GPU choice is logged as "gpu VALUE" to the file named by JALTETOR_STUB_LOG. */
#include <string.h>
#include <strings.h>
#include "StubLog.h"

#define LABEL_LENGTH 256
#define MAX_INTERFACES 32

/* The WebcamEvent numbers that the stand-in raises. */
enum
{
    OPENED = 0,
    OPEN_TEXTURE = 3,
    CAMERA_CONNECTED = 6,
    CAMERA_STARTED = 8,
    CAMERA_ERROR_CONNECTION_UNAVAILABLE = 12,
    CAMERA_ERROR_INVALID_PARAM = 18,
    CLOSED = 27,
};

#pragma pack(push, 4)
typedef struct
{
    uint16_t label[LABEL_LENGTH];
    int64_t id;
} OptionDesc;
#pragma pack(pop)

typedef struct
{
    OptionDesc option;
    int featureLevel;
    uint64_t dedicatedVideo, dedicatedSystem, sharedSystem;
} Gpu;

typedef struct
{
    int64_t settingId;
    OptionDesc option;
} SettingOption;

typedef struct
{
    int id, deviceClass, hub, port, speed;
    char flags[10];
    int interfaces[MAX_INTERFACES];
    int interfaceCount;
    uint16_t label[LABEL_LENGTH];
} Usb;

typedef struct
{
    Gpu *gpus;
    int gpuCount;
    SettingOption *options;
    int optionCount;
    int hasUsb;
    Usb usb;
} Machine;

typedef struct
{
    Machine *machine;
    void (*eventListener)(int webcamEvent);
    void (*cameraSettingListener)(int settingId, int64_t value);
} Gateway;

typedef struct
{
    Gateway *gateway;
} HostConfig;

static uint64_t number(const char *text)
{
    return strtoull(text, NULL, strncasecmp(text, "0x", 2) == 0 ? 16 : 10);
}

static void widen(uint16_t *label, const char *text)
{
    int i = 0;
    for (; i < LABEL_LENGTH - 1 && text[i]; ++i)
        label[i] = (unsigned char)text[i];
    label[i] = 0;
}

/* Splits the first count space-separated fields of line into fields and returns the rest of the
   line, the label; NULL when the line has fewer fields. */
static char *split(char *line, char **fields, int count)
{
    for (int i = 0; i < count; ++i)
    {
        line += strspn(line, " ");
        if (!*line)
            return NULL;
        fields[i] = line;
        line += strcspn(line, " ");
        if (*line)
            *line++ = 0;
    }
    return line + strspn(line, " ");
}

static void parse_interfaces(Usb *usb, char *list)
{
    if (strcmp(list, "-") == 0)
        return;
    for (char *item = strtok(list, ","); item && usb->interfaceCount < MAX_INTERFACES; item = strtok(NULL, ","))
        usb->interfaces[usb->interfaceCount++] = (int)number(item);
}

static Machine *load_machine(void)
{
    Machine *machine = calloc(1, sizeof(Machine));
    const char *path = getenv("JALTETOR_STUB_DEVICES");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[1024];
    char *f[9];
    char *label;

    while (file && fgets(line, sizeof line, file))
    {
        line[strcspn(line, "\r\n")] = 0;
        if ((label = split(line, f, 1)) == NULL)
            continue;
        if (strcmp(f[0], "gpu") == 0 && (label = split(label, f + 1, 5)) != NULL)
        {
            machine->gpus = realloc(machine->gpus, (machine->gpuCount + 1) * sizeof(Gpu));
            Gpu *gpu = &machine->gpus[machine->gpuCount++];
            widen(gpu->option.label, label);
            gpu->option.id = (int64_t)number(f[1]);
            gpu->featureLevel = (int)number(f[2]);
            gpu->dedicatedVideo = number(f[3]);
            gpu->dedicatedSystem = number(f[4]);
            gpu->sharedSystem = number(f[5]);
        }
        else if (strcmp(f[0], "usb") == 0 && !machine->hasUsb && (label = split(label, f + 1, 7)) != NULL)
        {
            Usb *usb = &machine->usb;
            machine->hasUsb = 1;
            widen(usb->label, label);
            usb->id = (int)number(f[1]);
            usb->deviceClass = (int)number(f[2]);
            usb->hub = (int)number(f[3]);
            usb->port = (int)number(f[4]);
            usb->speed = (int)number(f[5]);
            strncpy(usb->flags, f[6], sizeof usb->flags - 1);
            parse_interfaces(usb, f[7]);
        }
        else if (strcmp(f[0], "option") == 0 && (label = split(label, f + 1, 2)) != NULL)
        {
            machine->options = realloc(machine->options, (machine->optionCount + 1) * sizeof(SettingOption));
            SettingOption *option = &machine->options[machine->optionCount++];
            option->settingId = (int64_t)number(f[1]);
            option->option.id = (int64_t)number(f[2]);
            widen(option->option.label, label);
        }
    }
    if (file)
        fclose(file);
    return machine;
}

static void release_machine(Machine *machine)
{
    free(machine->gpus);
    free(machine->options);
    free(machine);
}

static void raise_event(Gateway *gateway, int webcamEvent)
{
    if (gateway->eventListener)
        gateway->eventListener(webcamEvent);
}

/* Webcam gateway */

void *WebcamCreateHandle(void *hInst, const uint16_t *windowName)
{
    Gateway *gateway = calloc(1, sizeof(Gateway));
    gateway->machine = load_machine();
    return gateway;
}

void WebcamReleaseHandle(void *handle)
{
    Gateway *gateway = handle;
    release_machine(gateway->machine);
    free(gateway);
}

void WebcamSetEventListener(void *handle, void (*listener)(int))
{
    ((Gateway *)handle)->eventListener = listener;
}

void WebcamSetCameraSettingListener(void *handle, void (*listener)(int, int64_t))
{
    ((Gateway *)handle)->cameraSettingListener = listener;
}

void WebcamStart(void *handle)
{
    Gateway *gateway = handle;
    raise_event(gateway, OPENED);
    if (gateway->machine->hasUsb)
    {
        raise_event(gateway, CAMERA_CONNECTED);
        raise_event(gateway, CAMERA_STARTED);
    }
    else
    {
        raise_event(gateway, CAMERA_ERROR_CONNECTION_UNAVAILABLE);
    }
}

void WebcamOpenPreview(void *handle)
{
    raise_event(handle, OPEN_TEXTURE);
}

void WebcamClosePreview(void *handle)
{
    raise_event(handle, CLOSED);
}

/* The array is malloc'd for the runtime to free; an empty list is a valid pointer. */
void WebcamSettingGetOptions(void *handle, int64_t settingId, OptionDesc **options, int *optionsLength)
{
    Machine *machine = ((Gateway *)handle)->machine;
    *options = calloc(machine->optionCount + 1, sizeof(OptionDesc));
    *optionsLength = 0;
    for (int i = 0; i < machine->optionCount; ++i)
    {
        if (machine->options[i].settingId == settingId)
            (*options)[(*optionsLength)++] = machine->options[i].option;
    }
}

void WebcamSettingUpdateSetting(void *handle, int64_t settingId, int64_t value)
{
    Gateway *gateway = handle;
    for (int i = 0; i < gateway->machine->optionCount; ++i)
    {
        SettingOption *option = &gateway->machine->options[i];
        if (option->settingId == settingId && option->option.id == value)
        {
            if (gateway->cameraSettingListener)
                gateway->cameraSettingListener((int)settingId, value);
            return;
        }
    }
    raise_event(gateway, CAMERA_ERROR_INVALID_PARAM);
}

/* Host configuration: GPU choice */

void *HostConfigCreate(void *gateway)
{
    if (!gateway)
        return NULL;
    HostConfig *hostConfig = malloc(sizeof(HostConfig));
    hostConfig->gateway = gateway;
    return hostConfig;
}

void HostConfigRelease(void *hostConfig)
{
    free(hostConfig);
}

void HostConfigGetGpuOptions(void *handle, OptionDesc **descs, int *length)
{
    Machine *machine = ((HostConfig *)handle)->gateway->machine;
    *descs = calloc(machine->gpuCount + 1, sizeof(OptionDesc));
    *length = machine->gpuCount;
    for (int i = 0; i < machine->gpuCount; ++i)
        (*descs)[i] = machine->gpus[i].option;
}

void HostConfigSetGpuOption(void *handle, int64_t value)
{
    stub_log("gpu", value);
}

/* Graphics adapters */

void *GraphicsDeviceInfoCreate(void)
{
    Machine *machine = load_machine();
    if (machine->gpuCount == 0)
    {
        release_machine(machine);
        return NULL;
    }
    return machine;
}

void GraphicsDeviceInfoRelease(void *handle)
{
    release_machine(handle);
}

int GraphicsDeviceInfoGetCount(void *handle)
{
    return ((Machine *)handle)->gpuCount;
}

static Gpu *gpu_at(void *handle, int idx)
{
    return &((Machine *)handle)->gpus[idx];
}

int GraphicsDeviceInfoGetSupportedVersion(void *handle, int idx)
{
    return gpu_at(handle, idx)->featureLevel;
}

uint64_t GraphicsDeviceInfoGetDedicatedVideoMemory(void *handle, int idx)
{
    return gpu_at(handle, idx)->dedicatedVideo;
}

uint64_t GraphicsDeviceInfoGetDedicatedSystemMemory(void *handle, int idx)
{
    return gpu_at(handle, idx)->dedicatedSystem;
}

uint64_t GraphicsDeviceInfoGetSharedSystemMemory(void *handle, int idx)
{
    return gpu_at(handle, idx)->sharedSystem;
}

const uint16_t *GraphicsDeviceInfoGetLabel(void *handle, int idx)
{
    return gpu_at(handle, idx)->option.label;
}

/* The webcam's USB connection: the first usb line */

void *UsbConnectionCreate(void)
{
    Machine *machine = load_machine();
    if (!machine->hasUsb)
    {
        release_machine(machine);
        return NULL;
    }
    return machine;
}

void UsbConnectionRelease(void *handle)
{
    release_machine(handle);
}

static Usb *usb_of(void *handle)
{
    return &((Machine *)handle)->usb;
}

const uint16_t *UsbConnectionGetLabel(void *handle) { return usb_of(handle)->label; }
int UsbConnectionGetId(void *handle) { return usb_of(handle)->id; }
int UsbConnectionGetGlobalDeviceClass(void *handle) { return usb_of(handle)->deviceClass; }
int UsbConnectionGetInterfaceDescriptorsCount(void *handle) { return usb_of(handle)->interfaceCount; }
int UsbConnectionGetInterfaceDescriptorClass(void *handle, int index) { return usb_of(handle)->interfaces[index]; }
int UsbConnectionGetHubIndex(void *handle) { return usb_of(handle)->hub; }
int UsbConnectionGetPortIndex(void *handle) { return usb_of(handle)->port; }
int UsbConnectionGetSpeed(void *handle) { return usb_of(handle)->speed; }

/* The FLAGS field, one 0/1 character a getter, in this order. */
static int flag(void *handle, int index)
{
    return usb_of(handle)->flags[index] == '1';
}

int UsbConnectionIsUsb110(void *handle) { return flag(handle, 0); }
int UsbConnectionIsUsb200(void *handle) { return flag(handle, 1); }
int UsbConnectionIsUsb300(void *handle) { return flag(handle, 2); }
int UsbConnectionIsOperatingAtSuperSpeedOrHigher(void *handle) { return flag(handle, 3); }
int UsbConnectionIsSuperSpeedCapableOrHigher(void *handle) { return flag(handle, 4); }
int UsbConnectionIsOperatingAtSuperSpeedPlusOrHigher(void *handle) { return flag(handle, 5); }
int UsbConnectionIsSuperSpeedPlusCapableOrHigher(void *handle) { return flag(handle, 6); }
int UsbConnectionIsCommsDevice(void *handle) { return flag(handle, 7); }
int UsbConnectionIsTypeC(void *handle) { return flag(handle, 8); }
