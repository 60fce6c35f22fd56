/*
 * Keeps a character's clothing textures and visible hat in step with its star count. When an
 * entity with star, uniform, animator and view components joins the group, the look is applied at
 * once. The level used is one lower if the current star amount is not yet in AwardsSeen. Two
 * subscriptions follow: award-stream events at the UpgradingPanda stage put the animator into its
 * upgrade state, and animation events named UpgradeUniform or UpgradeHat swap to the current star
 * amount. Both subscriptions end with the system's or the star component's Disposer.
 */
using AlphaECS;
using AlphaECS.Unity;
using UniRx;
using UnityEngine;
using Zenject;
using System.Linq;

/// <summary>
/// Animator parameter ids are hashed once here, so each SetBool call passes an int rather than
/// hashing a string.
/// </summary>
public static class ZenleTixParameters
{
  public static int Idle = Animator.StringToHash("Idle");
  public static int IsUpgrading = Animator.StringToHash("IsUpgrading");
}

public class MichelinStarUniformSystem : SystemBehaviour 
{
  [Inject] StreamSystem StreamSystem;
  [Inject] GameDataSystem GameDataSystem { get; set; }
  
  IGroup Uniforms;
 
  public override void Initialize(IEventSystem eventSystem, IPoolManager poolManager, GroupFactory groupFactory)
  {
    base.Initialize(eventSystem, poolManager, groupFactory);

    Uniforms = CreateGroup(typeof(MichelinStarComponent), typeof(UniformComponent), typeof(Animator), typeof(ViewComponent));
  }
  
  public override void OnEnable()
  {
    base.OnEnable();
    
    Uniforms.OnAdd().Subscribe(entity =>
    {
      var msc = entity.GetComponent<MichelinStarComponent>();
      var uniform = entity.GetComponent<UniformComponent>();
      var animator = entity.GetComponent<Animator>();
      var view = entity.GetComponent<ViewComponent>();
      
      // With Amount 2 and 2 not in AwardsSeen, level is 1, so the previous look stays until the
      // upgrade animation fires its events; once seen, level is 2.
      var level = !GameDataSystem.AwardsSeen.Contains( msc.Amount.Value ) ? msc.Amount.Value - 1 : msc.Amount.Value;  
      TryUpgradeUniform( uniform, level );
      TryUpgradeHat( uniform, level );

      // set the appropriate animator ints based on how many stars
      StreamSystem.MichelinStarAwardStream.Where( evt => evt.Progress == AwardProgress.UpgradingPanda ).Subscribe( evt =>
      {
        // Idle is cleared and IsUpgrading set after the star count, so the animator already has
        // the new count when it enters the upgrade state.
        animator.SetBool( ZenleTixParameters.Idle, false );
        animator.SetInteger( AnimatorParameters.Stars, msc.Amount.Value );
        animator.SetBool( ZenleTixParameters.IsUpgrading, true );
      } ).AddTo( Disposer ).AddTo( msc.Disposer );

      EventSystem.OnEvent<AnimationEventProxy>().Subscribe( evt =>
      {
        if( string.IsNullOrEmpty( evt.AnimationEvent.stringParameter ) )
        { 
          return;
        }

        // These swaps use the live star amount, not the possibly reduced level used on add, so the
        // animation moves the look to the new award.
        if( evt.AnimationEvent.stringParameter == "UpgradeUniform" )
        {
          TryUpgradeUniform( uniform, msc.Amount.Value );
        }

        if( evt.AnimationEvent.stringParameter == "UpgradeHat" )
        {
          TryUpgradeHat( uniform, msc.Amount.Value );
        }

      } ).AddTo( Disposer ).AddTo( msc.Disposer );
      
    } ).AddTo(Disposer);
  }
  
  /// <summary>
  /// The inner loop acts only when j equals level, so every clothing renderer gets
  /// ClothingTextures[level] on all its materials. A level below 0 or at least
  /// ClothingTextures.Count changes nothing.
  /// </summary>
  void TryUpgradeUniform( UniformComponent uniform, int level )
  {
    for( var i = 0; i < uniform.Clothing.Count; i++ )
    {
      for( var j = 0; j < uniform.ClothingTextures.Count; j++ )
      {
        if( j != level )
        {
          continue;
        }
        
        var renderer = uniform.Clothing[ i ];
        var tex = uniform.ClothingTextures[ j ];
        foreach( var mat in renderer.materials )
        {
          mat.mainTexture = tex;
        }  
      } 
    }
  }
  
  /// <summary>
  /// Only the hat whose index equals level stays active. For example, level 1 with three hats shows
  /// hat 1 and hides 0 and 2, and a level out of range hides them all.
  /// </summary>
  void TryUpgradeHat( UniformComponent uniform, int level )
  {
    for( var i = 0; i < uniform.Hats.Count; i++ )
    {
      var hat = uniform.Hats[ i ];
      hat.gameObject.SetActive( i == level );
    }
  }
}
