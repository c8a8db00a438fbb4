/*
 * Stand-in for the USB evaluation board's native driver (adiddseval.dll), which can't be had here.
 * It simulates one attached board: it answers FindHardware for its own VID/PID, keeps a file of
 * 32-bit registers for SPI and five GPIO ports (a value and a direction byte each). Registers and
 * ports start at zero. Built from source by the test project's build.
 */
#include <string.h>

#define SIM_VENDOR_ID 0xF0D5
#define SIM_PRODUCT_ID 0x9914
#define SIM_HANDLE 1
#define REGISTER_COUNT 0x1C
#define REGISTER_BYTES 4
#define PORT_COUNT 5

static unsigned char registers[REGISTER_COUNT][REGISTER_BYTES];
static unsigned char portValues[PORT_COUNT];
static unsigned char portConfigs[PORT_COUNT];

static int isBoard(int handle)
{
    return handle == SIM_HANDLE;
}

int FindHardware(int *vids, int *pids, int length)
{
    for (int i = 0; i < length; i++) {
        if (vids[i] == SIM_VENDOR_ID && pids[i] == SIM_PRODUCT_ID) {
            return 1;
        }
    }
    return 0;
}

int GetHardwareCount(void)
{
    return 1;
}

void GetHardwareHandles(int *handles)
{
    handles[0] = SIM_HANDLE;
}

int GetHardwareInstance(int handle, char *instance)
{
    strcpy(instance, isBoard(handle) ? "SIM-0" : "");
    return isBoard(handle) ? 0 : -1;
}

int GetVendorID(int handle)
{
    return isBoard(handle) ? SIM_VENDOR_ID : 0;
}

int GetProductID(int handle)
{
    return isBoard(handle) ? SIM_PRODUCT_ID : 0;
}

int GetFirmwareVersion(int handle, char *version)
{
    strcpy(version, isBoard(handle) ? "1.0" : "");
    return isBoard(handle) ? 0 : -1;
}

int IsConnected(int handle)
{
    return isBoard(handle) ? 1 : 0;
}

int InitFirmware(int handle)
{
    return isBoard(handle) ? 0 : -1;
}

/* The instruction byte: bit 7 set for a read, bits 5..0 the register address. */
static int registerOf(unsigned char instruction)
{
    int address = instruction & 0x3F;
    return address < REGISTER_COUNT ? address : -1;
}

/* A read sends the instruction byte alone and gets the register's bytes back, lowest first. */
int SpiRead(int handle, unsigned char *writeData, int writeLength, unsigned char *readData, int readLength, int fourWire)
{
    int address = writeLength > 0 ? registerOf(writeData[0]) : -1;
    if (!isBoard(handle) || address < 0 || !(writeData[0] & 0x80)) {
        return -1;
    }
    for (int i = 0; i < readLength; i++) {
        readData[i] = i < REGISTER_BYTES ? registers[address][i] : 0;
    }
    return 0;
}

/* A write sends the data bytes, lowest first, then the instruction byte last. */
int SpiWrite(int handle, unsigned char *writeData, int writeLength, int fourWire)
{
    int address = writeLength > 0 ? registerOf(writeData[writeLength - 1]) : -1;
    if (!isBoard(handle) || address < 0 || (writeData[writeLength - 1] & 0x80)) {
        return -1;
    }
    memset(registers[address], 0, REGISTER_BYTES);
    for (int i = 0; i < writeLength - 1 && i < REGISTER_BYTES; i++) {
        registers[address][i] = writeData[i];
    }
    return 0;
}

static int isPort(int handle, int port)
{
    return isBoard(handle) && port >= 0 && port < PORT_COUNT;
}

int GetPortConfig(int handle, int port, unsigned char *config)
{
    if (!isPort(handle, port)) {
        return -1;
    }
    *config = portConfigs[port];
    return 0;
}

int SetPortConfig(int handle, int port, unsigned char config)
{
    if (!isPort(handle, port)) {
        return -1;
    }
    portConfigs[port] = config;
    return 0;
}

int GetPortValue(int handle, int port, unsigned char *value)
{
    if (!isPort(handle, port)) {
        return -1;
    }
    *value = portValues[port];
    return 0;
}

int SetPortValue(int handle, int port, unsigned char value)
{
    if (!isPort(handle, port)) {
        return -1;
    }
    portValues[port] = value;
    return 0;
}
