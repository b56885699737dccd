/*
 * Fills four display strings describing the machine's OS, CPU, installed RAM and GPU from WMI
 * queries when the footer is constructed, then binds the control to itself. Each query sits in its
 * own try block, so one failure logs a warning and yields an "Unknown ..." text without affecting
 * the others.
 */
using System;
using System.Linq;
using System.Management;
using System.Windows.Controls;
using AbDefault;

namespace WashAndGo.View.Controls;

public partial class Footer : UserControl
{

    #region BACKING FIELDS

    public string? OsVersionInfo { get; set; }
    public string? CpuInfo { get; set; }
    public string? RamInfo { get; set; }
    public string? GpuInfo { get; set; }

    #endregion
    
    #region CONSTRUCTORS

    public Footer()
    {
        InitializeComponent();
        
        // Runs before DataContext is set because the properties raise no change notification, so
        // bindings see only the values present when they first evaluate.
        FillInfo();
        DataContext = this;
    }

    #endregion

    #region METHODS

    private void FillInfo()
    {
        try
        {
            OsVersionInfo = new ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Caption")).FirstOrDefault()?.ToString() ?? "Unknown OS";
        }
        catch (Exception exception)
        {
            AbstractApplication.Log?.Warn("OS could not be retrieved", exception);

            OsVersionInfo = "Unknown OS";
        }
        
        try
        {
            CpuInfo = new ManagementObjectSearcher("SELECT Name FROM Win32_Processor").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Name")).FirstOrDefault()?.ToString() ?? "Unknown CPU";
        }
        catch (Exception exception)
        {
            AbstractApplication.Log?.Warn("CPU could not be retrieved", exception);

            CpuInfo = "Unknown CPU";
        }
        
        try
        {
            // Sums the Capacity of every physical memory module, and a total of 0, as when no
            // modules are reported, shows Unknown RAM.
            var capacities = new ManagementObjectSearcher("SELECT Capacity FROM Win32_PhysicalMemory").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Capacity"));
            ulong totalCapacity = 0;
            
            foreach (var capacity in capacities)
            {
                totalCapacity += (ulong) capacity;
            }
        
            RamInfo = totalCapacity > 0 ? $"{FormatBytes($"{totalCapacity}")} RAM" : "Unknown RAM";
        }
        catch (Exception exception)
        {
            AbstractApplication.Log?.Warn("RAM could not be retrieved", exception);

            RamInfo = "Unknown RAM";
        }
        
        try
        {
            // Only the first video controller's Name is shown.
            GpuInfo = new ManagementObjectSearcher("select * from Win32_VideoController").Get().Cast<ManagementObject>().Select(x => x.GetPropertyValue("Name")).FirstOrDefault()?.ToString() ?? "Unknown GPU";
        }
        catch (Exception exception)
        {
            AbstractApplication.Log?.Warn("GPU could not be retrieved", exception);

            GpuInfo = "Unknown GPU";
        }
    }

    /// <summary>
    /// Divides by 1024 while the value is at least 1024, advancing the suffix each time, then
    /// rounds to a whole number. For 17179869184 bytes, three divisions give 16 with suffix GB, so
    /// the result is "16 GB".
    /// </summary>
    private static string FormatBytes(string strBytes)
    {
        var dblSByte = Convert.ToDouble(strBytes);
        string[] suffix = { "B", "KB", "MB", "GB", "TB" };
        int i;
        double dblBytes = dblSByte;
        for (i = 0; i < suffix.Length && dblSByte >= 1024; i++, dblSByte /= 1024)
        {
            dblBytes = dblSByte / 1024.0;
        }
        return string.Format("{0:0.##} {1}", Convert.ToInt32(dblBytes), suffix[i]);
    }

    #endregion
}
