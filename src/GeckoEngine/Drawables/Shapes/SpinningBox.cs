/*
 * Box whose rotation grows by 0.05 degrees on every update.
 */
namespace GeckoEngine.Drawables.Shapes;

public class SpinningBox : Box
{
    public override void Update()
    {
        Rotation += 0.05f;
        base.Update();
    }
}
