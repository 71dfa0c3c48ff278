// Stand-in for the AdMob plug-in's store check: this is not the Amazon store build.
public static class Admob {
    public static bool IsAmazon() {
        return false;
    }
}
