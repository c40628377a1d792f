/* Stand-in for the native firewall helper, JalteTor.Firewall.dll: instead of updating the
   system firewall's webcam rule, it logs "firewall HANDLE" to the file named by
   JALTETOR_STUB_LOG. */
#include "StubLog.h"

int FirewallUpdateWebcamRule(int64_t clientWindowHandle)
{
    return stub_log("firewall", clientWindowHandle);
}
