using Alnofen.Droid.DeviceInfo;

[assembly: Xamarin.Forms.Dependency(typeof(DeviceInfoDroid))]
