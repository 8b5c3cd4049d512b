using System.Collections.Generic;
using System.Linq;
using System.Threading;
using game.effect;
using game.sound;
using game.texture;
using game.timer;
using game.ui;
using game.xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Game.Tests
{
    [Collection("game")]
    public class RunningGameTests
    {
        private readonly GameFixture _game;

        public RunningGameTests(GameFixture game) => _game = game;

        [Fact]
        public void StartSequenceShowsTheWarningThenTheSplashThenTheStartMenu()
        {
            Assert.Equal(new[] { typeof(EpilepsyWarningScreen), typeof(SplashScreen), typeof(StartMenu) },
                _game.Run(() => _game.Screens.ToArray()));
        }

        [Fact]
        public void F10InDebugSavesTheFrameAsAPng()
        {
            var before = System.IO.Directory.GetFiles(".", "screenshot_*.png").Length;
            _game.Run(() =>
            {
                game.Game.Debug = true;
                game.input.InputComponent.Instance.KeyPressed(new game.input.KeyEvent { Key = Microsoft.Xna.Framework.Input.Keys.F10, Pressed = true });
                game.Game.Debug = false;
                return 0;
            });

            Assert.True(_game.WaitFor(() => System.IO.Directory.GetFiles(".", "screenshot_*.png").Length > before, 10000));
        }

        [Fact]
        public void BuiltXmlAndAtlasLoadThroughTheGameReaders()
        {
            var (file, pixel) = _game.Run(() =>
            {
                var content = new ContentManager(_game.Game.Services, ".");
                var media = content.Load<Xmlnode>("content/data/media");
                var part = content.Load<List<TextureAtlas>>("content/data/textures").Single(a => a.Id == "ui_0").TextureParts["ambient"];
                var color = new Color[1];
                content.Load<Texture2D>("content/atlas/ui_0").GetData(0, new Rectangle(part.X + 2, part.Y + 2, 1, 1), color, 0, 1);
                return (media.Children.Single(n => n.GetAttribute("name") == "Main Theme").GetAttribute("main_file"), color[0]);
            });

            Assert.Equal("main_theme.wav", file);
            Assert.Equal(Color.White, pixel);
        }

        [Fact]
        public void BlackWhiteBlendEffectRendersTheLitSceneInGrey()
        {
            var pixel = _game.Run(() =>
            {
                var device = _game.Game.GraphicsDevice;
                RenderTarget2D Target(Color color)
                {
                    var target = new RenderTarget2D(device, 4, 4);
                    device.SetRenderTarget(target);
                    device.Clear(color);
                    return target;
                }

                var effect = EffectManager.Instance.GetBlendEffect(BlendEffect.ColorEffectType.BlackWhite);
                effect.RenderTargetScene = Target(Color.Red);
                effect.RenderTargetLight = Target(Color.White);
                var output = Target(Color.Blue);
                effect.LightCoeff = 1;
                effect.Gamma = 1;
                effect.WorldMatrix = effect.ViewMatrix = effect.ProjectionMatrix = Matrix.Identity;
                effect.CurrentTechnique.Passes[0].Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, new[]
                {
                    new VertexPositionColorTexture(new Vector3(-1, -1, 0), Color.White, new Vector2(0, 1)),
                    new VertexPositionColorTexture(new Vector3(-1, 1, 0), Color.White, new Vector2(0, 0)),
                    new VertexPositionColorTexture(new Vector3(1, -1, 0), Color.White, new Vector2(1, 1)),
                    new VertexPositionColorTexture(new Vector3(1, 1, 0), Color.White, new Vector2(1, 0))
                }, 0, 2);
                device.SetRenderTarget(null);
                var data = new Color[16];
                output.GetData(data);
                return data[5];
            });

            // luminance of red: 0.299
            Assert.InRange(pixel.R, 72, 80);
            Assert.Equal(pixel.R, pixel.G);
            Assert.Equal(pixel.R, pixel.B);
        }

        [Fact]
        public void FmodPlayerPlaysAMusicAndCallsBackWhenItEnds()
        {
            var ended = new ManualResetEventSlim();
            var channel = SoundMusicComponent.CHANNEL_MUSIC_2;
            Assert.True(_game.Run(() =>
            {
                // the start menu freezes the timers; in play they run
                TimerComponent.Instance.Enabled = true;
                var music = new MusicPlay { Music = SoundMusicComponent.Instance.GetMusic("Fired"), Channel = channel, Loop = false, Volume = 1f };
                SoundMusicComponent.Instance.Play(music, 0, ended.Set);
                return SoundMusicComponent.Instance.IsMusicChannelPlaying(channel);
            }));

            Assert.True(ended.Wait(10000));
            Assert.False(_game.Run(() => SoundMusicComponent.Instance.IsMusicChannelPlaying(channel)));
            _game.Run(() => TimerComponent.Instance.Enabled = false);
        }
    }
}
