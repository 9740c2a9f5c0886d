namespace S3Transfer.Properties
{
    /// <summary>
    /// Strongly typed access to the images of Resources.resx (blank placeholder art).
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("S3Transfer.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static System.Drawing.Bitmap Checked0
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Checked0", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Checked1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Checked1", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Checked2
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Checked2", resourceCulture); }
        }

        internal static System.Drawing.Bitmap Checked3
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("Checked3", resourceCulture); }
        }

        internal static System.Drawing.Bitmap dialogerror
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("dialogerror", resourceCulture); }
        }

        internal static System.Drawing.Bitmap emblemunreadable
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("emblemunreadable", resourceCulture); }
        }

        internal static System.Drawing.Bitmap folder
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("folder", resourceCulture); }
        }

        internal static System.Drawing.Bitmap gofirst
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("gofirst", resourceCulture); }
        }

        internal static System.Drawing.Bitmap golast
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("golast", resourceCulture); }
        }

        internal static System.Drawing.Bitmap gonext
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("gonext", resourceCulture); }
        }

        internal static System.Drawing.Bitmap goprevious1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("goprevious1", resourceCulture); }
        }

        internal static System.Drawing.Bitmap goup
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("goup", resourceCulture); }
        }

        internal static System.Drawing.Bitmap listadd
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("listadd", resourceCulture); }
        }

        internal static System.Drawing.Bitmap listremove
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("listremove", resourceCulture); }
        }

        internal static System.Drawing.Bitmap viewrefresh1
        {
            get { return (System.Drawing.Bitmap)ResourceManager.GetObject("viewrefresh1", resourceCulture); }
        }
    }
}
