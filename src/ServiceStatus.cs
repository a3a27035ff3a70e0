/*
 * Sequential layout keeps these fields in declared order, matching the native Windows service
 * status structure.
 */
using System.ServiceProcess;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential)]
public struct ServiceStatus
{
    public int dwServiceType;
    public ServiceState dwCurrentState;
    public int dwControlsAccepted;
    public int dwWin32ExitCode;
    public int dwServiceSpecificExitCode;
    public int dwCheckPoint;
    public int dwWaitHint;
};
