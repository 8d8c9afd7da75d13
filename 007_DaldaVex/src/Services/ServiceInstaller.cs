/*
 * Installs, starts and stops a Windows service using the .NET installer classes and the advapi32
 * service control manager functions. StartWindowsService first calls InstallNeedService, then
 * opens the manager and the service by its ServiceName and asks it to start. InstallNeedService
 * installs the assembly that holds the given service. StopWindowsService opens both handles with
 * narrower access. It then polls state through QueryServiceStatus, which fills SERVICE_STATUS,
 * until the service reports stopped.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Collections;

namespace DaldaVex.Services
{
	/// <summary>
	/// 服务状态信息
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SERVICE_STATUS
	{
		/// <summary>
		/// Seven int fields in this order match the native SERVICE_STATUS layout that
		/// QueryServiceStatus and ControlService fill, so reordering or resizing them breaks
		/// marshalling.
		/// </summary>
		public int dwServiceType;
		/// <summary>
		/// Typed as the int-backed ServiceState so it keeps four bytes and the stop loop can
		/// compare states directly.
		/// </summary>
		public ServiceState dwCurrentState;
		public int dwControlsAccepted;
		public int dwWin32ExitCode;
		public int dwServiceSpecificExitCode;
		public int dwCheckPoint;
		public int dwWaitHint;
	}

	public enum ServiceState
	{
		/// <summary>
		/// Values match the Win32 dwCurrentState constants reported by the service control manager.
		/// </summary>
		SERVICE_STOPPED = 0x00000001,
		SERVICE_START_PENDING = 0x00000002,
		SERVICE_STOP_PENDING = 0x00000003,
		SERVICE_RUNNING = 0x00000004,
		SERVICE_CONTINUE_PENDING = 0x00000005,
		SERVICE_PAUSE_PENDING = 0x00000006,
		SERVICE_PAUSED = 0x00000007,
	}

	/// <summary>
	/// 基本服务的Wrapper类
	/// </summary>
	public class MyServices
	{
		/// <summary>
		/// SCM 管理器的句柄
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern IntPtr OpenSCManager(
			string lpMachineName,
			string lpSCDB,
			int scParameter);
		/// <summary>
		/// 服务的句柄
		/// </summary>
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern IntPtr OpenService(
			IntPtr SCHANDLE,
			string lpSvcName,
			int dwNumServiceArgs
			);
		/// <summary>
		/// 启动服务
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int StartService(
			IntPtr SVHANDLE,
			int dwNumServiceArgs,
			string lpServiceArgVectors
			);

		/// <summary>
		/// 关闭服务句柄
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int CloseServiceHandle(IntPtr SCHANDLE);

		/// <summary>
		/// 安装服务
		/// </summary>
		/// <param name="svServiceName"></param>
		/// <returns></returns>
		public static bool InstallNeedService(ServiceBase svServiceName)
		{
			return InstallNeedService(svServiceName, false);
		}
		/// <summary>
		/// 是否安装配置信息
		/// </summary>
		/// <param name="svServiceName"></param>
		/// <param name="IsUserStart"></param>
		/// <returns></returns>
		public static bool InstallNeedService(ServiceBase svServiceName, bool IsUserStart)
		{
			// 检查服务是否已经安装   
			try
			{
				AssemblyInstaller MyAssemblyInstaller = new AssemblyInstaller();
				MyAssemblyInstaller.UseNewContext = true;//以用户模式来安装,安装完自己再指定服务的启动方式
				// The installers are taken from the assembly that holds the service's runtime
				// type, so any installer classes that assembly declares are run.
				MyAssemblyInstaller.Path = svServiceName.GetType().Assembly.Location;
				Hashtable ht = new Hashtable();
				MyAssemblyInstaller.Install(ht);
				MyAssemblyInstaller.Commit(ht);//用事务安装服务
				return true;
			}
			catch (Exception exp)
			{
				// Any exception is printed and still returns true, so a caller gets true whether
				// installation ran or threw.
				Console.WriteLine("{0}\nServices had installed", exp);
				return true;
			}
		}

		/// <summary>
		/// 启动服务
		/// </summary>
		/// <param name="svServiceName"></param>
		/// <returns></returns>
		public bool StartWindowsService(ServiceBase svServiceName)
		{
			// 确保已经安装了
			InstallNeedService(svServiceName);
			try
			{
				// Null machine and database names mean the local active database; 0xf003f is
				// SC_MANAGER_ALL_ACCESS.
				IntPtr scm = OpenSCManager(null, null, 0xf003f);
				if (scm == System.IntPtr.Zero)
					return false;
				// 0xf01ff is SERVICE_ALL_ACCESS on the opened service handle.
				IntPtr svs = OpenService(scm, svServiceName.ServiceName, 0xf01ff);
				if (svs == System.IntPtr.Zero)
					return false;
				StartService(svs, 0, null);
				CloseServiceHandle(scm);
				CloseServiceHandle(svs);
				Console.WriteLine("Service [{0}] have installed!", svServiceName.ServiceName);
				return true;
			}
			catch (Exception exp)
			{
				Console.WriteLine("{0}", exp);
				return false;
			}
		}

		/// <summary>
		/// Stop the service
		/// </summary>
		/// <param name="svServiceName"></param>
		/// <returns></returns>
		public bool StopWindowsService(ServiceBase svServiceName)
		{
			try
			{
				// 0x0001 is SC_MANAGER_CONNECT, which is enough to open a service handle.
				IntPtr scm = OpenSCManager(null, null, 0x0001);
				if (scm == System.IntPtr.Zero)
					return false;
				// 0x0024 is SERVICE_STOP (0x20) plus SERVICE_QUERY_STATUS (0x04), the two rights
				// the loop below uses.
				IntPtr svs = OpenService(scm, svServiceName.ServiceName, 0x0024);
				if (svs == System.IntPtr.Zero)
					return false;

				SERVICE_STATUS lpStatus;
				GetServiceStatus(svs, out lpStatus);
				// Sends the stop control (1), unless a stop is already pending, and re-queries every
				// 100 ms until the state reads SERVICE_STOPPED. A refused control returns false.
				while(lpStatus.dwCurrentState != ServiceState.SERVICE_STOPPED)
				{
					// On success ControlService also refreshes lpStatus, so an immediate stop
					// skips the sleep below.
					if (lpStatus.dwCurrentState != ServiceState.SERVICE_STOP_PENDING && ControlService(svs, 0x00000001, out lpStatus) == 0)
					{
						CloseServiceHandle(scm);
						CloseServiceHandle(svs);
						return false;
					}
					if (lpStatus.dwCurrentState != ServiceState.SERVICE_STOPPED)
						System.Threading.Thread.Sleep(100);
					GetServiceStatus(svs, out lpStatus);
				}

				CloseServiceHandle(scm);
				CloseServiceHandle(svs);
				Console.WriteLine("Service [{0}] stopped", svServiceName.ServiceName);
				return true;
			}
			catch (Exception exp)
			{
				Console.WriteLine("{0}", exp);
				return false;
			}
		}

		/// <summary>
		/// 取得服务状态
		/// </summary>
		[DllImport("advapi32.dll", EntryPoint = "QueryServiceStatus")]
		public static extern int GetServiceStatus(
			IntPtr SERHANDLE,
			out SERVICE_STATUS lpServiceStatus
			);

		/// <summary>
		/// 控关服务，可以关闭，暂停，继续之。
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int ControlService(
			IntPtr SERHANDLE,
			uint Control,
			out SERVICE_STATUS ips
			);
	}
}
