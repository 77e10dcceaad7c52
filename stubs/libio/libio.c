/*
 * Stand-in for the maker's native Libio.dll (HID access to the converter), which cannot be had here.
 * It exports the eight functions UsbApi imports and emulates one converter at VID 0x0C12, PID 0x0E33
 * speaking the protocol of device/Commands.cs: 65-byte reports, byte 1 the command, bytes 5-8 the
 * host's packet number; every reply carries that number + 1.
 * Built by the test project as libLibio.so, the name Mono gives DllImport("Libio.dll") on Linux.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define REPORT_LENGTH 65
#define DATA_OFFSET 9
#define DATA_PER_PACKET (REPORT_LENGTH - DATA_OFFSET)
#define SETTINGS_LENGTH 1344
#define CONVERTER_VID 0x0C12
#define CONVERTER_PID 0x0E33

#define CMD_DATA 0x00
#define CMD_LIVE_ON 0xA1
#define CMD_LIVE_OFF 0xA2
#define CMD_SYNC 0xA4
#define CMD_INFO 0xA6
#define CMD_END_MODE 0xA7
#define CMD_READ 0xA8
#define CMD_WRITE 0xA9

#define ERROR_NONE 0
#define ERROR_NOT_OPEN 1
#define ERROR_NOTHING_TO_READ 2

static const char DEVICE_PATH[] = "libio://converter/vid_0c12&pid_0e33";

enum transfer { IDLE, READING, WRITING };

typedef struct
{
    int gone; /* left configuration mode: seen as unplugged */
    int open;
    int live;
    uint32_t error;
    int pending;
    uint8_t reply[REPORT_LENGTH];
    enum transfer transfer;
    int total;
    int done;
    int stored; /* length of the settings last written */
    uint8_t incoming[SETTINGS_LENGTH];
    uint8_t settings[SETTINGS_LENGTH];
} usb_t;

static void put_u32(uint8_t *at, uint32_t value)
{
    at[0] = (uint8_t)value;
    at[1] = (uint8_t)(value >> 8);
    at[2] = (uint8_t)(value >> 16);
    at[3] = (uint8_t)(value >> 24);
}

static uint32_t get_u32(const uint8_t *at)
{
    return at[0] | (at[1] << 8) | (at[2] << 16) | ((uint32_t)at[3] << 24);
}

/* the factory settings, in the layout SettingViewModel.CombinData writes */
static void factory_settings(uint8_t *settings)
{
    memset(settings, 0, SETTINGS_LENGTH);
    settings[0] = 1;
    put_u32(settings + 8, 65536);  /* left stick zoom 1.0 */
    put_u32(settings + 12, 65536); /* right stick zoom 1.0 */
    for (int slot = 0; slot < 32; slot++)
    {
        put_u32(settings + 112 + slot * 4, 1u << slot); /* each key on itself */
    }
}

/* a reply to the host's packet: its packet number + 1 in bytes 5-8 */
static uint8_t *begin_reply(usb_t *usb, const uint8_t *request)
{
    memset(usb->reply, 0, REPORT_LENGTH);
    put_u32(usb->reply + 5, get_u32(request + 5) + 1);
    usb->pending = 1;
    return usb->reply;
}

/* the byte sum of the host's whole packet in bytes 1-2 */
static void reply_checksum(usb_t *usb, const uint8_t *request)
{
    uint8_t *reply = begin_reply(usb, request);
    int sum = 0;
    for (int i = 0; i < REPORT_LENGTH; i++)
    {
        sum += request[i];
    }
    reply[1] = (uint8_t)sum;
    reply[2] = (uint8_t)(sum >> 8);
}

static void reply_info(usb_t *usb, const uint8_t *request)
{
    static const uint8_t uuid[13] = { 0x5A, 0x11, 0x23, 0x35, 0x47, 0x59, 0x6B, 0x7D, 0x8F, 0x91, 0xA3, 0xB5, 0xC7 };
    uint8_t *reply = begin_reply(usb, request);
    reply[1] = CMD_INFO;
    memcpy(reply + 9, "ZP0E3301", 8); /* part number */
    reply[17] = 0;                    /* firmware version V1.2 */
    reply[18] = 0;
    reply[19] = 2;
    reply[20] = 1;
    put_u32(reply + 21, 0x00000001);  /* host used states */
    put_u32(reply + 25, 0x00000003);  /* gamepad used states */
    reply[29] = 1;                    /* used type */
    memcpy(reply + 33, uuid, sizeof uuid);
    put_u32(reply + 46, 0);           /* every function enabled */
}

/* bytes of the transfer in the next packet */
static int next_length(const usb_t *usb)
{
    return usb->total - usb->done < DATA_PER_PACKET ? usb->total - usb->done : DATA_PER_PACKET;
}

static void on_data(usb_t *usb, const uint8_t *request)
{
    if (usb->transfer == READING)
    {
        if (usb->done >= usb->total)
        {
            usb->transfer = IDLE; /* the host's checksums: no reply */
            return;
        }
        uint8_t *reply = begin_reply(usb, request);
        int length = next_length(usb);
        memcpy(reply + DATA_OFFSET, usb->settings + usb->done, length);
        usb->done += length;
    }
    else if (usb->transfer == WRITING)
    {
        int length = next_length(usb);
        memcpy(usb->incoming + usb->done, request + DATA_OFFSET, length);
        usb->done += length;
        reply_checksum(usb, request);
        if (usb->done >= usb->total)
        {
            memcpy(usb->settings, usb->incoming, usb->total);
            usb->stored = usb->total;
            usb->transfer = IDLE;
        }
    }
}

static int transfer_length(const uint8_t *request)
{
    int total = (int)get_u32(request + 13);
    return total < 0 || total > SETTINGS_LENGTH ? SETTINGS_LENGTH : total;
}

void *CreateInstance(void)
{
    usb_t *usb = calloc(1, sizeof(usb_t));
    if (usb != NULL)
    {
        factory_settings(usb->settings);
        usb->stored = SETTINGS_LENGTH;
    }
    return usb;
}

void DisposeInstance(void *handle)
{
    free(handle);
}

const char *GetDevice(void *handle, int vid, int pid)
{
    return !((usb_t *)handle)->gone && vid == CONVERTER_VID && pid == CONVERTER_PID ? DEVICE_PATH : NULL;
}

/* path arrives as UTF-16 */
int Open(void *handle, const uint16_t *path)
{
    usb_t *usb = handle;
    size_t i = 0;
    if (path == NULL || usb->gone)
    {
        return 0;
    }
    for (; DEVICE_PATH[i] != '\0'; i++)
    {
        if (path[i] != (uint16_t)DEVICE_PATH[i])
        {
            return 0;
        }
    }
    if (path[i] != 0)
    {
        return 0;
    }
    usb->open = 1;
    usb->error = ERROR_NONE;
    return 1;
}

void Close(void *handle)
{
    ((usb_t *)handle)->open = 0;
}

int Write(void *handle, const uint8_t *data, int length)
{
    usb_t *usb = handle;
    uint8_t request[REPORT_LENGTH] = { 0 };
    if (!usb->open)
    {
        usb->error = ERROR_NOT_OPEN;
        return 0;
    }
    memcpy(request, data, length < REPORT_LENGTH ? length : REPORT_LENGTH);

    switch (request[1])
    {
        case CMD_DATA:
            on_data(usb, request);
            break;
        case CMD_SYNC:
            begin_reply(usb, request)[1] = CMD_SYNC;
            break;
        case CMD_INFO:
            reply_info(usb, request);
            break;
        case CMD_READ:
            usb->transfer = READING;
            usb->total = usb->stored;
            usb->done = 0;
            begin_reply(usb, request)[1] = CMD_READ;
            put_u32(usb->reply + 13, (uint32_t)usb->total);
            break;
        case CMD_WRITE:
            usb->transfer = WRITING;
            usb->total = transfer_length(request);
            usb->done = 0;
            reply_checksum(usb, request);
            break;
        case CMD_LIVE_ON:
            usb->live = 1;
            break;
        case CMD_LIVE_OFF:
            usb->live = 0;
            break;
        case CMD_END_MODE:
            usb->gone = 1;
            break;
        default: /* no reply */
            break;
    }
    return 1;
}

int Read(void *handle, uint8_t *buffer, int length)
{
    usb_t *usb = handle;
    int count = length < REPORT_LENGTH ? length : REPORT_LENGTH;
    if (!usb->open)
    {
        usb->error = ERROR_NOT_OPEN;
        return 0;
    }
    if (usb->pending)
    {
        memcpy(buffer, usb->reply, count);
        usb->pending = 0;
        return 1;
    }
    if (usb->live)
    {
        /* a gamepad report: sticks at rest, no key pressed */
        uint8_t report[REPORT_LENGTH] = { 0 };
        report[1] = CMD_LIVE_ON;
        memset(report + 0x09, 0x80, 4);
        memset(report + 0x13, 0x80, 4);
        memcpy(buffer, report, count);
        return 1;
    }
    usb->error = ERROR_NOTHING_TO_READ;
    return 0;
}

uint32_t GetErrorCode(void *handle)
{
    return ((usb_t *)handle)->error;
}
