/*
 * A small demo game: a spinning 150-pixel sprite follows the raw input position, and the score
 * grows with how far each input sample moves it. A timer adds enemy sprites at random, and update
 * jitters each enemy by up to 10 pixels per axis. load must run with loadComplete true before
 * update or draw, because both use the player and sprites it creates. draw places everything in
 * fractions of the whole client area, and pause stops the spawn timer.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Threading;
using System.Security.Principal;
using System.Collections.Generic;
using System.Timers;

namespace NormeZo.Games
{
    internal class TestGame : BBGame
    {
        private GameEntity _player;
        private int _score;
        private System.Drawing.Bitmap _awesomeSprite;
        private System.Drawing.Bitmap _unAwesomeSprite;

        private System.Timers.Timer _enemySpawnTimer;
        private List<GameEntity> _enemies;

        public TestGame()
        {
            this.Name = "Testgame";
            this.Description = "Teste doch mal ob das alles läuft.";
            this._score = 0;
            this._enemySpawnTimer = new System.Timers.Timer(1000);
            this._enemySpawnTimer.Elapsed += _enemySpawnTimer_Elapsed;
            _enemies = new List<GameEntity>();
        }

        private const int MaxEnemies = 4;

        /// <summary>
        /// Each tick has a 50 % chance of adding one enemy, but only while fewer than MaxEnemies
        /// exist.
        /// </summary>
        private void _enemySpawnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            System.Random rnd = new System.Random();

            if (rnd.Next(100) < 50)
            {
                // All enemies share the 100×100 sprite; the entity is built even when the list is
                // already full and is then not added.
                GameEntity newEnemy = new GameEntity(this._unAwesomeSprite);

                if (_enemies.Count < MaxEnemies)
                {
                    _enemies.Add(newEnemy);
                }
            }
        }

        public override void load(XElement options, bool loadComplete)
        {
            this.IsCompletelyLoaded = false;
            try
            {
                //Do this only if we need to load sprites etc.
                if (loadComplete)
                {
                    // Image loaded from the data\sprites folder of the working directory and
                    // redrawn at 150×150 with bicubic interpolation; the player uses the scaled
                    // copy.
                    System.Drawing.Bitmap helpBmp = new System.Drawing.Bitmap(Program.MainWnd.WorkingDir + "\\data\\sprites\\awesome.png");

                    this._awesomeSprite = new System.Drawing.Bitmap(150, 150);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(this._awesomeSprite);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(helpBmp, 0, 0, this._awesomeSprite.Width, this._awesomeSprite.Height);
                    this._player = new GameEntity(this._awesomeSprite);


                    helpBmp = new System.Drawing.Bitmap(Program.MainWnd.WorkingDir + "\\data\\sprites\\unawesome.png");

                    // Enemy image scaled the same way to 100×100.
                    this._unAwesomeSprite = new System.Drawing.Bitmap(100, 100);
                    System.Drawing.Graphics g2 = System.Drawing.Graphics.FromImage(this._unAwesomeSprite);
                    g2.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g2.DrawImage(helpBmp, 0, 0, 100, 100);

                }
                this.IsCompletelyLoaded = true;
            }
            catch
            {
                this.IsCompletelyLoaded = false;
            }
        }

        public override void unload()
        {
            _awesomeSprite.Dispose();
            _unAwesomeSprite.Dispose();
        }

        public override void _inputSource_NewData(object sender, MbpDevice.NewDataEventArgs args)
        {
            //Check if we have a player:
            if (this._player == null)
                return;

            // Uses the unfiltered data and adds ten times each axis's movement, truncated
            // separately: moving from (0.2, 0.3) to (0.35, 0.3) adds 1, so a per-sample move under
            // 0.1 on an axis adds nothing for that axis.
            _score += (int) (Math.Abs(this._player.Position.X - args.Data.X)*10) + (int) (Math.Abs(this._player.Position.Y - args.Data.Y)*10);
            _player.Position = args.Data;
        }

        public override void update(System.Drawing.Size size, System.TimeSpan timeSinceLastCall)
        {
            System.Random rnd = new System.Random();
            this._player.Rotation += 3.0f;
            foreach (GameEntity enemy in this._enemies)
            {
                PointF tempPos = enemy.Position;
                // Random step of −10 to +10 pixels converted to a fraction of the client size,
                // e.g. at most ±0.0125 on an 800-pixel width.
                tempPos.X += (float)(-10 + rnd.NextDouble()*20) / size.Width;
                tempPos.Y += (float)(-10 + rnd.NextDouble()*20) / size.Height;
                enemy.Position = tempPos;
            }
        }

        public override void draw(System.Drawing.Graphics graphics, System.Drawing.Size size, System.TimeSpan timeSinceLastCall)
        {
            if (!_isRunning)
            {
                graphics.FillRectangle(Brushes.White, new Rectangle(0, 0, size.Width, size.Height));
                return;
            }

            Graphics gra = graphics;
            foreach (GameEntity enemy in this._enemies)
            {
                // Sprites are centered on positions given as fractions of the full client width
                // and height.
                using (Bitmap drawn = enemy.Draw()) gra.DrawImageUnscaled(drawn, (int)(enemy.Position.X * size.Width - enemy.Sprite.Width / 2), (int)(enemy.Position.Y * size.Height - enemy.Sprite.Height / 2));
            }

            using (Bitmap drawn = _player.Draw()) gra.DrawImageUnscaled(drawn, (int)(_player.Position.X * size.Width - _player.Sprite.Width / 2), (int)(_player.Position.Y * size.Height - _player.Sprite.Height / 2));

            gra.DrawString("Score: " + _score.ToString(), new Font(FontFamily.GenericMonospace, 16.0f), Brushes.Black, new PointF(10, 10));
        }

        public override void pause()
        {
            this._enemySpawnTimer.Stop();
        }

        public override string ShortName
        {
            get { return "TG0"; }
        }
    }
}
