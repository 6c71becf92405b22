namespace MelriRia
{
    public class AdData {
        public string ImageURL;
        public string AdURL;
        // Kept when the server sends no positive duration.
        public int Duration_Sec = 5;
    }
}
