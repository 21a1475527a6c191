#pragma warning disable 1591

/// <summary>
///   Class untuk sumber daya bertipe kuat dan lain sebagainya.
///   Kelas ini dibuat secara otomatis oleh kelas StronglyTypedResourceBuilder
///   melalui alat seperti ResGen atau Visual Studio.
///   Untuk menambah atau menghapus anggota, edit berkas .ResX Anda selanjutnya jalankan ResGen
///   lagi dengan opsi /str, atau buat ulang proyek VS Anda.
/// </summary>
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
internal sealed class LocalizedResources
{
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    internal LocalizedResources() { }

    /// <summary>
    ///   Mengembalikan instance ResourceManager yang di-cache oleh kelas ini.
    /// </summary>
    internal static global::System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceMan, null))
        {
            global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Renvato.Properties.Resources", typeof(LocalizedResources).Assembly);
            resourceMan = temp;
        }
        return resourceMan;
    }

    internal static global::System.Globalization.CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    /// <summary>
    ///   Mengganti properti CurrentUICulture thread saat ini untuk semua
    ///   pencarian sumber daya yang menggunakan kelas sumber daya bertipe kuat ini.
    /// </summary>
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value)
    {
        resourceCulture = value;
    }
}

#pragma warning restore 1591
