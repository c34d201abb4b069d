/* Stand-in for the native EtherCAT master library EctLib.dll that 005's EcatBridgeWrapper P/Invokes.
 * It is only a shim: each ecat_* entry point forwards to a function that the managed simulation
 * (Stubs.SimulatedEtherCATNetwork in stubs/Module1.cs) registers through ectlib_stub_register.
 * Built by stubs/Stubs.csproj with the C compiler into EctLib.dll beside the program. */
#include <stdint.h>

enum { CONNECT, READ_STATE, REQUEST_STATE, CHECK_EMERGENCY, ISERROR, ELIST2STRING, DISCONNECT,
       UPLOAD, DOWNLOAD, FOE_DOWNLOAD, SET_SDO_TIMEOUT, SET_BOOT_STATE, COUNT };

static void *fn[COUNT];

void ectlib_stub_register(void **functions)
{
    for (int i = 0; i < COUNT; i++) fn[i] = functions[i];
}

int ecat_connect(const char *nic_id) { return ((int (*)(const char *))fn[CONNECT])(nic_id); }
uint16_t ecat_read_state(void) { return ((uint16_t (*)(void))fn[READ_STATE])(); }
uint16_t ecat_request_state(uint16_t state, uint16_t slave)
{
    return ((uint16_t (*)(uint16_t, uint16_t))fn[REQUEST_STATE])(state, slave);
}
void ecat_check_emergency(void) { ((void (*)(void))fn[CHECK_EMERGENCY])(); }
int ecat_iserror(void) { return ((int (*)(void))fn[ISERROR])(); }
void ecat_elist2string(char *result) { ((void (*)(char *))fn[ELIST2STRING])(result); }
void ecat_disconnect(void) { ((void (*)(void))fn[DISCONNECT])(); }
int ecat_upload(uint16_t slave, uint16_t index, uint8_t sub, uint16_t *siz, char *result)
{
    return ((int (*)(uint16_t, uint16_t, uint8_t, uint16_t *, char *))fn[UPLOAD])(slave, index, sub, siz, result);
}
int ecat_download(uint16_t slave, uint16_t index, uint8_t sub, int siz, const char *data)
{
    return ((int (*)(uint16_t, uint16_t, uint8_t, int, const char *))fn[DOWNLOAD])(slave, index, sub, siz, data);
}
int ecat_foe_download(uint16_t slave, const char *file_name)
{
    return ((int (*)(uint16_t, const char *))fn[FOE_DOWNLOAD])(slave, file_name);
}
void ecat_set_sdo_timeout(uint32_t timeout) { ((void (*)(uint32_t))fn[SET_SDO_TIMEOUT])(timeout); }
uint16_t ecat_set_boot_state_with_mbx_config(uint16_t slave, uint16_t sm0, uint16_t sm1, uint16_t mbx_size)
{
    return ((uint16_t (*)(uint16_t, uint16_t, uint16_t, uint16_t))fn[SET_BOOT_STATE])(slave, sm0, sm1, mbx_size);
}
