-- Re-study: there is nothing to answer; the step is done once it begins.
function Init()
    self:Finish()
end
