// Stand-in for NGUI's UISlider: a progress bar that the player sets (its value, 0 to 1, is what it holds).
public class UISlider : UIProgressBar
{
}
