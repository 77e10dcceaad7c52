/*
 * Plain data holders: LatestDeviceInfo has a part number, name, image name and a decimal Version,
 * while PlugDeviceInfo has a path, part number, name, a string Version and raw FunctionEnState
 * bytes.
 */
using System.IO;
using System.Xml.Serialization;
using ConverterPC.device;
using System;
using System.Windows;

namespace ConverterPC.models
{
    public class LatestDeviceInfo
    {
        public string PartNo { get; set; }
        public string DeviceName { get; set; }
        public decimal Version { get; set; }
        public string ImageName { get; set; }
    }

    public class PlugDeviceInfo
    {
        public string Path { get; set; }
        public string PartNo { get; set; }
        public string Version { get; set; }
        public string DeviceName { get; set; }
        public byte[] FunctionEnState { get; set; }
    }
}
