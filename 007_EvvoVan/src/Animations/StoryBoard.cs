/*
 * Runs a list of child animations one after another, awaiting each before starting the next, and
 * resets them in the same order. A child with no target of its own takes the storyboard's target
 * when begun or reset. The list can be filled from markup as the content property or passed to the
 * constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using EvvoVan.Animations.Base;
using Microsoft.Maui.Controls;

namespace EvvoVan.Animations
{
    [ContentProperty(nameof(Animations))]
    public class StoryBoard: AnimationBase
    {
        public List<AnimationBase> Animations { get; }

        protected override async Task BeginAnimation()
        {
            foreach (AnimationBase animation in Animations)
            {
                // The target is copied only while the child's is null, so a child keeps the first
                // target it was given even if the storyboard's target changes later.
                if (animation.Target == null)
                    animation.Target = Target;
                await animation.Begin();
            }
        }

        protected override async Task ResetAnimation()
        {
            foreach (AnimationBase animation in Animations)
            {
                if (animation.Target == null)
                    animation.Target = Target;
                await animation.Reset();
            }
        }

        public StoryBoard()
        {
            Animations = new List<AnimationBase>();
        }

        /// <summary>
        /// Keeps the caller's list itself, so items the caller adds later are also run.
        /// </summary>
        public StoryBoard(List<AnimationBase> animations)
        {
            Animations = animations;
        }
    }
}
