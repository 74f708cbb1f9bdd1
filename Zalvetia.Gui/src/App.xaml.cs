/*
 * Starts the WPF application. It first registers handlers that log unhandled exceptions from the
 * UI dispatcher and from other threads, then sets the FFmpeg and FFprobe paths. It subscribes to
 * network address changes, adds a firewall entry for the running executable, and starts a UDP
 * service and the HTTP server on the wireless interface type. The database migration runs last.
 * The database context is created when App is constructed and disposed on exit, after the HTTP
 * server log state is cleared.
 */
using Cs.Common;
using Cs.Common.windows;
using System;
using Zalvetia.Core.connectivity;
using Cs.Http;
using System.Net.NetworkInformation;
using Zalvetia.Gui.db;
using Cs.Update;
using System.Windows;
using System.Diagnostics;
using Zalvetia.FFmpeg;
using Microsoft.EntityFrameworkCore;

namespace Zalvetia.Gui
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        // 数据库上下文
        CsDbContext _csDbContext = CsDbFactory.CreateDbContext();
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            //异常处理
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            // Both handlers are registered before any other startup step, so a failure in the
            // later steps is logged. The dispatcher handler also keeps the application alive; the
            // AppDomain handler only logs.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //初始化Ffmpeg
            var ffmpegPath = FileUtils.GetFFmpegPath();
            var ffprobePath = FileUtils.GetFFprobePath();
            FFmpegOptions.init(ffmpegPath, ffprobePath);

            //网络IP变化事件
            NetWorkHelper.networkAddressChangeListener(AddressChangedCallback);
            //添加防火墙规则
            FwHelper.AddFwApp(Process.GetCurrentProcess().MainModule.FileName);
            //加载udp服务,用于投屏获取服务器IP地址
            var udpService = UdpService.getInstance();
            udpService.startServiceAsync(NetworkInterfaceType.Wireless80211);
            StartHttpServer();
            //db迁移
            _csDbContext.Database.Migrate();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            HttpServerLog.clearState();
            _csDbContext?.Dispose();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, and the as cast then passes null to the
            // logger.
            LogHelper.WriteLog(e.ExceptionObject as Exception);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // Marking the exception handled stops WPF from shutting down after an exception on the
            // UI thread.
            e.Handled = true;//处理异常
            LogHelper.WriteLog(e.Exception);
        }

        private void AddressChangedCallback(object sender, EventArgs e) //网络波动处理
        {
            // The lock makes overlapping address-change callbacks run one at a time.
            lock (this)
            {
                NetworkInterface[] fNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in fNetworkInterfaces)
                {
                    // StartHttpServer runs once for every adapter that is up, so it can run
                    // several times for a single change. Adapters in states other than Up or Down
                    // are skipped.
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        StartHttpServer();
                    }
                    else if (adapter.OperationalStatus == OperationalStatus.Down)
                    {
                        HttpHelper.stopAsync(adapter);
                    }
                }
            }
        }

        private void StartHttpServer()
        {
            HttpHelper.startAsync(NetworkInterfaceType.Wireless80211); //启动服务
        }
    }
}
